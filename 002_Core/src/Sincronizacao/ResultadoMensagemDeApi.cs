/*
 * Sync result that adds no members; only its type differs from the base.
 */
using Core.Infraestrutura;
using Newtonsoft.Json.Linq;
using Newtonsoft.Json;

namespace Core.Sincronizacao
{
    public class ResultadoMensagemDeApi : ResultadoSincronizacao
    {
        public ResultadoMensagemDeApi() : base() { }
    }
}
