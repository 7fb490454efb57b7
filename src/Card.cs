/*
 * Card options of a sale intention, serialized as is: installments and interestType go out as JSON
 * strings, type as a number, and the flags as booleans.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class Card
    {

        public int type { get; set; }
        
        public bool capture { get; set; }

        public string installments { get; set; }

        public bool fixedInstallments { get; set; }

        public string interestType { get; set; }

        public string authenticate { get; set; }

        public string softDescriptor { get; set; }

        public bool saveCard { get; set; }

        public bool recurrent { get; set; }

    }
}
