/*
 * Credit limit amounts as received in JSON; both are nullable, so an absent or null key leaves the
 * value null.
 */
using Newtonsoft.Json;

namespace Core.Clientes.LimiteDeCredito.Responses
{
    [JsonObject(MemberSerialization.OptIn)]
    public class LimiteCreditoEmpresaResponse
    {
        [JsonProperty("limite_disponivel")]
        public decimal? LimiteDisponivel { get; set; }

        [JsonProperty("limite_total")]
        public decimal? LimiteTotal { get; set; }
    }
}
