using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.B2B
{
    /// <summary>
    /// Configurações do business-to-business para a empresa logada
    /// </summary>
    [SQLite.Table("configuracao_b2b")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ConfiguracaoB2B : ModelBase
    {
        /// <summary>
        /// Id da empresa
        /// </summary>
        [JsonProperty("empresa_id")]
        [SQLite.Column("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }


        /// <summary>
        /// Indica se a configuração foi apagada 
        /// </summary>
        [JsonProperty("excluido")]
        [SQLite.Column("excluido")]
        public bool Excluido { get; set; }

        /// <summary>
        /// Subdomínio do B2B para a empresa
        /// </summary>
        [JsonProperty("subdominio")]
        [SQLite.Column("subdominio")]
        public string Subdominio { get; set; }
    }


    /// <summary>
    /// SQLite gateway for the company's business-to-business settings.
    /// </summary>
    public class ConfiguracaoB2BGateway : Gateway<ConfiguracaoB2B>, IConfiguracaoB2BGateway
    {
        /// <summary>
        /// Returns the non-deleted setting for the company, or null when none exists. Callers treat
        /// null as "business-to-business is not enabled".
        /// </summary>
        public ConfiguracaoB2B ObterConfiguracaoAtiva(int empresaId)
        {
            // Deleted rows are skipped, so a company whose only setting is deleted counts as
            // having none.
            return Obter(c => c.Excluido == false && c.EmpresaId == empresaId);
        }
    }


    /// <summary>
    /// Creates a new gateway on every call and returns it through the interface, so callers do not
    /// depend on the concrete class.
    /// </summary>
    public static class ConfiguracaoB2BGatewayFactory
    {
        public static IConfiguracaoB2BGateway Make() => new ConfiguracaoB2BGateway();
    }
}
