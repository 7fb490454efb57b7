/*
 * Result of ConsultaReferenceId: Retorno gets the reply array, message an error text, JsonEnvio
 * the called URL and JsonRetorno the raw reply.
 */
using IntegracaoControlPayGate2All.Entity.Response;
using System.Collections.Generic;

namespace IntegracaoControlPayGate2All.Entity
{
    public class ConsultaRefResponse
    {

        public List<ConsultaRef> Retorno { get; set; }

        public string message { get; set; }



        public string JsonEnvio { get; set; }
        public string JsonRetorno { get; set; }

    }
}
