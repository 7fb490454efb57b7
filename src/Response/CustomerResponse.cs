/*
 * Customer part of a transaction reply, with only name and document.
 */
namespace IntegracaoControlPayGate2All.Entity.Response
{
    public class CustomerResponse
    {
        public string name { get; set; }

        public string document { get; set; }
    }
}
