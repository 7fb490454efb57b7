/*
 * Buyer data of a sale intention, sent with its nested Address under the key address.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class Customer
    {
        public string name { get; set; }

        public string document { get; set; }

        public string email { get; set; }

        public Address address { get; set; }
    }
}
