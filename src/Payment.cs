/*
 * Payment options of a sale intention; unset options are serialized as JSON null.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class Payment
    {
        public Card card { get; set; }

        public ElectronicTransfer electronicTransfer { get; set; }
         
        public BankSlip bankSlip { get; set; }
    }
}
