/*
 * JSON shape of one escalation entry, holding a maximum discount and a suggested discount as
 * decimals.
 */
using Newtonsoft.Json;

namespace Core.PoliticasComerciais
{
    public class EscalonamentoPolitica
    {
        [JsonProperty("desconto_maximo")]
        public decimal DescontoMaximo { get; set; }

        [JsonProperty("desconto_sugerido")]
        public decimal DescontoSugerido { get; set; }
    }
}
