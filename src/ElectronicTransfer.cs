/*
 * Electronic transfer option of Payment, holding only a provider string.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class ElectronicTransfer
    {
        public string provider { get; set; }
    }
}
