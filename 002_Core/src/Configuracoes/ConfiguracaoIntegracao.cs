/*
 * Holds one company's integration settings row in pedidos_configuracaointegracao. Boolean flags
 * say whether orders, clients, represented companies, products and carriers may be created or
 * changed, and whether products without stock are blocked. Each SQLite column has the same
 * snake_case name as its JSON property, so one key identifies a setting both locally and in
 * synchronized JSON.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;

namespace Core.Configuracoes
{
    [SQLite.Table("pedidos_configuracaointegracao"), JsonObject(MemberSerialization.OptIn)]
    public class ConfiguracaoIntegracao : ModelBase
    {
        /// <summary>
        /// Sets nothing, so every flag starts false, the bool default, until loaded from the table
        /// or JSON.
        /// </summary>
        public ConfiguracaoIntegracao()
        {

        }

        [SQLite.Column("cadastrar_pedidos"), JsonProperty("cadastrar_pedidos")]
        public bool CadastrarPedidos { get; set; }

        [SQLite.Column("cadastrar_clientes"), JsonProperty("cadastrar_clientes")]
        public bool CadastrarClientes { get; set; }

        [SQLite.Column("cadastrar_representadas"), JsonProperty("cadastrar_representadas")]
        public bool CadastrarRepresentadas { get; set; }

        [SQLite.Column("cadastrar_produtos"), JsonProperty("cadastrar_produtos")]
        public bool CadastrarProdutos { get; set; }

        [SQLite.Column("cadastrar_transportadoras"), JsonProperty("cadastrar_transportadoras")]
        public bool CadastrarTransportadoras { get; set; }

        [SQLite.Column("alterar_pedidos"), JsonProperty("alterar_pedidos")]
        public bool AlterarPedidos { get; set; }

        [SQLite.Column("alterar_clientes"), JsonProperty("alterar_clientes")]
        public bool AlterarClientes { get; set; }

        [SQLite.Column("alterar_representadas"), JsonProperty("alterar_representadas")]
        public bool AlterarRepresentadas { get; set; }

        [SQLite.Column("alterar_produtos"), JsonProperty("alterar_produtos")]
        public bool AlterarProdutos { get; set; }

        [SQLite.Column("alterar_transportadoras"), JsonProperty("alterar_transportadoras")]
        public bool AlterarTransportadoras { get; set; }

        /// <summary>
        /// This flag is independent of the create and alter flags above.
        /// </summary>
        [SQLite.Column("bloquear_produtos_sem_estoque"), JsonProperty("bloquear_produtos_sem_estoque")]
        public bool BloquearProdutosSemEstoque { get; set; }

        /// <summary>
        /// Ties the settings to one company; ReferenciaModel names Empresa as the referenced model.
        /// </summary>
        [SQLite.Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }
    }
}
