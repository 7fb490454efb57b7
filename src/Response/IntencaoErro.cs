/*
 * Error body shape read in the catch blocks: one nested error object.
 */
namespace IntegracaoControlPayGate2All.Entity.Response
{
    public class IntencaoErro
    {
        public Error error { get; set; }

    }
}
