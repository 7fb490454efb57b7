/*
 * Card details read from payment.card.cardInfo of a transaction reply.
 */
namespace IntegracaoControlPayGate2All.Entity.Response
{
    public class CardInfoResponse
    {

        public string number { get; set; }
        public string brand { get; set; }
        public string holderName { get; set; }
    }
}
