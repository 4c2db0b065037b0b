/*
 * Models one key/value configuration row in configuracoes_configuracao, owned by a company and
 * marked deleted through Excluido rather than removed. The Chave* constants are key prefixes. Most
 * end in an underscore, while the last is a format string with two placeholders.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Configuracoes
{
    [Table("configuracoes_configuracao"), JsonObject(MemberSerialization.OptIn)]
    public class Configuracoes : ModelBase, IConfiguracoes
    {
        public const string ChaveDiasParaExigirSincronizacao           = "DIAS_PARA_EXIGIR_SINCRONIZACAO_NOS_APPS_";
        public const string ChaveBloqueioDeCpfCnpjJaCadastrado         = "BLOQUEIO_DO_CADASTRO_DE_CLIENTE_QUANDO_CNPJ_CPF_JA_CADASTRADO_";
        public const string ChaveCamposObrigatorios                    = "CAMPOS_REQUERIDOS_ADICIONAIS_NO_CADASTRO_DO_CLIENTE_";
        public const string ChavePermiteItensDuplicados                = "PERMITE_ITENS_DUPLICADOS_";
        public const string ChaveTransportadoraObrigatoria             = "TRANSPORTADORA_OBRIGATORIA_";
        public const string ChaveFreteObrigatorio                      = "FRETE_OBRIGATORIO_";
        public const string ChaveBloquearVendaProdutosComPrecoZerado   = "BLOQUEAR_VENDA_PRODUTOS_COM_PRECO_ZERADO_";
        /// <summary>
        /// Both {0} and {1} must be filled with string.Format, because the ChaveDaConfiguracao
        /// constructors only append ids after the prefix.
        /// </summary>
        public const string ChaveVisualizarPedidosDeOutrosVendedoresNoDetalhamentoDoCliente = "VISUALIZAR_PEDIDOS_DE_OUTROS_VENDEDORES_{0}_{1}";
        
        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof (Empresa))]
        public int EmpresaId { get; set; }

        [Column("chave"), JsonProperty("chave")]
        public string Chave { get; set; }

        /// <summary>
        /// The value is kept as text whatever the setting's meaning, so any conversion happens
        /// outside this class.
        /// </summary>
        [Column("valor"), JsonProperty("valor")]
        public string Valor { get; set; }

        /// <summary>
        /// True marks the row as deleted while keeping it in the table.
        /// </summary>
        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }
    }
}
