/*
 * Transaction record deserialized from the void reply, with the same members as CapturaResponse;
 * int and DateTime members default to 0 and DateTime.MinValue when absent.
 */
using System;

namespace IntegracaoControlPayGate2All.Entity.Response
{
    /// <summary>
    /// Void result. On an HTTP error only message is set.
    /// </summary>
    public class CancelamentoResponse
    {

        public string transactionId { get; set; }

        public string referenceId { get; set; }

        public string description { get; set; }

        public string amount { get; set; }

        public int status { get; set; }

        public DateTime dtTransaction { get; set; }

        public PaymentResponse payment { get; set; }

        public CustomerResponse customer { get; set; }

        public string postBackUrl { get; set; }

        public string redirectUrl { get; set; }

        public string message { get; set; }

        /// <summary>
        /// Cancelamento assigns neither of these, so they stay null on both its success and error
        /// paths.
        /// </summary>
        public string JsonEnvio { get; set; }
        public string JsonRetorno { get; set; }

    }
}
