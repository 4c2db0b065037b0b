/*
 * Record-sending result that adds two decimal fields, read from saldo_atual and valor_movimentado.
 */
using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    public class ResultadoSaldoFlexInsuficiente: ResultadoEnvioRegistro
    {
        [JsonProperty("saldo_atual")]
        public decimal SaldoAtual;

        [JsonProperty("valor_movimentado")]
        public decimal ValorMovimentado;
    }
}
