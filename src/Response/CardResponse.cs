/*
 * Card part of a transaction reply, reached through PaymentResponse. Unlike the request's Card,
 * installments, interestType and authenticate are int here, so a reply holding a non-numeric
 * string or null for any of them makes deserialization throw.
 */
namespace IntegracaoControlPayGate2All.Entity.Response
{
    public class CardResponse
    {

        public int type { get; set; }

        public string softDescriptor { get; set; }

        public int installments { get; set; }

        public int interestType { get; set; }
        
        public bool capture { get; set; }
        
        public bool preAuthorization { get; set; }
        
        public int authenticate { get; set; }
        
        public bool recurrent { get; set; }
        
        public string provider { get; set; }
        
        public string providerVersion { get; set; }
        
        public CardInfoResponse cardInfo { get; set; }
        
        public bool saveCard { get; set; }
        
        public int authenticationECI { get; set; }
        
        public string codAuthorization { get; set; }
        
        public string providerReference { get; set; }

    }
}
