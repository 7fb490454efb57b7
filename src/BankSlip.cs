/*
 * Bank slip options inside Payment; expirationDate is a plain string sent in whatever format the
 * caller supplies.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class BankSlip
    {
        public string expirationDate { get; set; }
        public string instructions { get; set; }
        public string guarantor { get; set; }
        public string provider { get; set; }
    }
}
