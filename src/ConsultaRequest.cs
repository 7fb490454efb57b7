/*
 * Holds a transaction id; Consulta takes the id as a plain string argument instead.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class ConsultaRequest
    {

        public string transactionId { get; set; }  
    }
}
