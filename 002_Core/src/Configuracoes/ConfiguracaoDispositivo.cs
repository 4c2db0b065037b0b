/*
 * Stores the device's unique id in the configuracao_dispositivo table, starting as empty; because
 * it has no JsonProperty under opt-in serialization, it stays out of JSON.
 */
using Core.Infraestrutura;
using Newtonsoft.Json;

namespace Core.Configuracoes
{
    [SQLite.Table("configuracao_dispositivo"), JsonObject(MemberSerialization.OptIn)]
    public class ConfiguracaoDispositivo : ModelBase
    {
        public ConfiguracaoDispositivo()
        {
            IdUnico = string.Empty;
        }

        [SQLite.Column("id_unico")]
        public string IdUnico { get; set; }
    }
}
