/*
 * Reply of IntencaoVenda; JsonEnvio and JsonRetorno are filled after deserialization with the sent
 * JSON and the raw reply.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class IntencaoVendaResponse
    {
        public string transactionId { get; set; }

        public string url { get; set; }

        public Error error { get; set; }

        public string JsonEnvio { get; set; }
        public string JsonRetorno { get; set; }
    }
}
