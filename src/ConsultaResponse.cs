/*
 * Transaction record deserialized from the Consulta reply, with nested payment and customer parts;
 * JsonEnvio and JsonRetorno are set afterwards to the called URL and the raw reply.
 */
using IntegracaoControlPayGate2All.Entity.Response;
using System;

namespace IntegracaoControlPayGate2All.Entity
{
    public class ConsultaResponse
    {

        public string transactionId { get; set; }

        public string referenceId { get; set; }

        public string description { get; set; }

        public string amount { get; set; }

        public int status { get; set; }

        /// <summary>
        /// A missing key leaves DateTime.MinValue; a value Json.NET cannot read as a date makes
        /// deserialization throw.
        /// </summary>
        public DateTime dtTransaction { get; set; }

        public PaymentResponse payment { get; set; }

        public CustomerResponse customer { get; set; }

        public string postBackUrl { get; set; }

        public string redirectUrl { get; set; }

        public string message { get; set; }



        public string JsonEnvio { get; set; }
        public string JsonRetorno { get; set; }

    }
}
