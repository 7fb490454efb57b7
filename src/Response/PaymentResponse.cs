/*
 * Payment part of a transaction reply; only the card branch is read.
 */
namespace IntegracaoControlPayGate2All.Entity.Response
{
    public class PaymentResponse
    {
		public CardResponse card { get; set; }
	}
}
