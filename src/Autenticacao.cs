/*
 * Two credential strings; the gateway calls take their header values from GetParametroValue
 * instead.
 */
namespace IntegracaoControlPayGate2All.Entity
{
    public class Autenticacao
    {
        public string authenticationApi { get; set; }
        public string authenticarionKey { get; set; }
    }
}
