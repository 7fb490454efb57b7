/*
 * Body that IntencaoVenda serializes whole; dtExpiration is a non-nullable DateTime, so an unset
 * value is still sent, as DateTime.MinValue.
 */
using System;

namespace IntegracaoControlPayGate2All.Entity
{
    public class IntencaoVendaRequest
    {
        public string referenceId { get; set; }

        public string amount { get; set; }

        public string description { get; set; }

        public string postBackUrl { get; set; }

        public string redirectUrl { get; set; }

        public DateTime dtExpiration { get; set; }

        public Customer customer { get; set; }

        public Payment payment { get; set; }
    }
}
