/*
 * Customer postal address; with default Json.NET settings each property name becomes its JSON key
 * exactly as written.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class Address
    {
        public string address { get; set; }
        public string number { get; set; }
        public string complement { get; set; }
        public string district { get; set; }
        public string zipcode { get; set; }
        public string city { get; set; }
        public string state { get; set; }
    }
}
