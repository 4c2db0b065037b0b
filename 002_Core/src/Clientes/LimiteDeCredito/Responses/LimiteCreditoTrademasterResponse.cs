/*
 * Trademaster block: the same two amounts inherited from the company block, plus an optional
 * status and a free-text reason.
 */
using Newtonsoft.Json;

namespace Core.Clientes.LimiteDeCredito.Responses
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LimiteCreditoTrademasterResponse : LimiteCreditoEmpresaResponse
    {
        [JsonProperty("status")]
        public StatusLimiteCreditoTrademaster? Status { get; set; }

        [JsonProperty("motivo")]
        public string Motivo { get; set; }
    }
}
