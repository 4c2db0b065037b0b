/*
 * Root of the credit-limit reply; either block may be null, which ModeloLimiteCredito treats as
 * that limit not being defined.
 */
using Newtonsoft.Json;

namespace Core.Clientes.LimiteDeCredito.Responses
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LimiteCreditoResponse
    {
        [JsonProperty("empresa")]
        public LimiteCreditoEmpresaResponse Empresa { get; set; }

        [JsonProperty("trademaster")]
        public LimiteCreditoTrademasterResponse Trademaster { get; set; }
    }
}
