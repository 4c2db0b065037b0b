/*
 * Carries a PDF generation result's link, under the JSON key "link".
 */
using Newtonsoft.Json;

namespace Core.Pedidos.PDF
{
    public class ResultadoGeradorDePDF
    {
        [JsonProperty("link")]
        public string Link { get; set; }
    }
}
