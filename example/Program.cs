/*
 * Runs each client call once, in the order a sale goes through them. Two sales are opened under
 * one reference, then come a lookup by id, a lookup by reference, a capture and a void. Every
 * later call uses a transactionId that IntencaoVenda returned, so the two sales must come first.
 * The lookups run before the capture and the void change the stored transactions.
 */
using IntegracaoControlPayGate2All;
using IntegracaoControlPayGate2All.Entity;
using IntegracaoControlPayGate2All.Entity.Response;
using System;

namespace Exemplo
{
    /// <summary>
    /// Calls the payment gateway as a host does, with the settings read from the ParametrosConfig
    /// table: a card sale and a bank slip sale for one order reference (given on the command line),
    /// then the lookups, the capture of the first and the void of the second.
    /// </summary>
    public class Program
    {
        public static void Main(string[] args)
        {
            // Without an argument, the reference is "PEDIDO-" plus the local time to the second.
            // Two runs within the same second therefore share a reference, and the lookup by
            // reference lists the sales of both.
            string referenceId = args.Length > 0 ? args[0] : "PEDIDO-" + DateTime.Now.ToString("yyyyMMddHHmmss");
            IntegracaoGate2All integracao = new IntegracaoGate2All();

            IntencaoVendaResponse cartao = integracao.IntencaoVenda(Pedido(referenceId, "150.00", new Payment
            {
                card = new Card { type = 1, capture = false, installments = "1", interestType = "1", authenticate = "0", softDescriptor = "LOJA" }
            }));
            Console.WriteLine("IntencaoVenda (card): transactionId " + cartao.transactionId + ", url " + cartao.url);
            // For a sale, JsonEnvio holds the request as sent, in which the tests find its
            // referenceId, and JsonRetorno holds the answer, which carries the transactionId.
            Console.WriteLine("  JsonEnvio " + cartao.JsonEnvio);
            Console.WriteLine("  JsonRetorno " + cartao.JsonRetorno);

            // The slip is opened under the same reference, so ConsultaReferenceId below lists both
            // sales. Its expirationDate is a plain yyyy-MM-dd date three days ahead.
            IntencaoVendaResponse boleto = integracao.IntencaoVenda(Pedido(referenceId, "80.50", new Payment
            {
                bankSlip = new BankSlip { expirationDate = DateTime.Today.AddDays(3).ToString("yyyy-MM-dd"), instructions = "Pay by the due date", provider = "1" }
            }));
            Console.WriteLine("IntencaoVenda (bank slip): transactionId " + boleto.transactionId + ", url " + boleto.url);

            ConsultaResponse consulta = integracao.Consulta(cartao.transactionId);
            Console.WriteLine("Consulta: transactionId " + consulta.transactionId + ", status " + consulta.status + ", amount " + consulta.amount + ", message " + consulta.message);
            // For a lookup, JsonEnvio is the URL that was requested, not a body, as the tests
            // check.
            Console.WriteLine("  JsonEnvio " + consulta.JsonEnvio);
            Console.WriteLine("  JsonRetorno " + consulta.JsonRetorno);

            ConsultaRefResponse lista = integracao.ConsultaReferenceId(referenceId);
            // Retorno is null when the call is refused, as in the test with a wrong key, and the
            // reason is then in message. That is why this line uses ?. and the loop below falls
            // back to an empty list.
            Console.WriteLine("ConsultaReferenceId " + referenceId + ": " + lista.Retorno?.Count + " transactions, message " + lista.message);
            foreach (ConsultaRef item in lista.Retorno ?? new System.Collections.Generic.List<ConsultaRef>())
            {
                Console.WriteLine("  transactionId " + item.transactionId + ", status " + item.status + ", amount " + item.amount);
            }

            // The tests expect a refused capture or void to come back in message rather than as an
            // exception, so a failure here is printed and the run goes on. A refused IntencaoVenda
            // or Consulta throws instead.
            CapturaResponse captura = integracao.Captura(cartao.transactionId);
            Console.WriteLine("Captura: transactionId " + captura.transactionId + ", status " + captura.status + ", amount " + captura.amount + ", message " + captura.message);
            Console.WriteLine("  JsonEnvio " + captura.JsonEnvio);

            CancelamentoResponse cancelamento = integracao.Cancelamento(boleto.transactionId);
            Console.WriteLine("Cancelamento: transactionId " + cancelamento.transactionId + ", status " + cancelamento.status + ", amount " + cancelamento.amount + ", message " + cancelamento.message);
        }

        /// <summary>
        /// Builds the intention of one sale of the order, with the buyer and its address.
        /// </summary>
        private static IntencaoVendaRequest Pedido(string referenceId, string amount, Payment payment)
        {
            // Both sales share this buyer, the loopback callback URLs and the three-day expiry;
            // only amount and payment differ.
            return new IntencaoVendaRequest
            {
                referenceId = referenceId,
                amount = amount,
                description = "Order " + referenceId,
                postBackUrl = "http://127.0.0.1/postback",
                redirectUrl = "http://127.0.0.1/redirect",
                dtExpiration = DateTime.Now.AddDays(3),
                customer = new Customer
                {
                    name = "Maria Silva",
                    document = "12345678909",
                    email = "maria@example.com",
                    address = new Address { address = "Rua das Flores", number = "100", district = "Centro", zipcode = "01001000", city = "Sao Paulo", state = "SP" }
                },
                payment = payment
            };
        }
    }
}
