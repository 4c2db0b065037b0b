/*
 * Record-sending result that also reads the produtos_sem_estoque JSON field into a map from int
 * keys to float values.
 */
using Core.Infraestrutura;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    public class ResultadoBloqueioDeVendasSemEstoque : ResultadoEnvioRegistro
    {
        [JsonProperty("produtos_sem_estoque")]
        public Dictionary<int, float> ProdutosSemEstoque;

        public ResultadoBloqueioDeVendasSemEstoque() : base()
        {
        }
    }
}
