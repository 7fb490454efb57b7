/*
 * One message; IntencaoErro and IntencaoVendaResponse nest it under the JSON key error.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class Error
    {
        public string message { get; set; }

    }
}
