/*
 * One transaction of a referenceId lookup; ConsultaReferenceId fills a list of these from the
 * reply array.
 */
using IntegracaoControlPayGate2All.Entity.Response;
using System;

namespace IntegracaoControlPayGate2All.Entity
{
    public class ConsultaRef
    {
        public string transactionId { get; set; }
        public string amount { get; set; }
        public int status { get; set; }
        public DateTime dtTransaction { get; set; }
    }
}
