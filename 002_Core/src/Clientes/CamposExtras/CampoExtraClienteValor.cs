using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.CamposExtras
{
    /// <summary>
    /// Armazena o valor digitado em um campo extra do cliente 
    /// </summary>
    [Newtonsoft.Json.JsonObject(Newtonsoft.Json.MemberSerialization.OptIn)]
    [SQLite.Table("vendas_campocustomclientevalor")]
    public class CampoExtraClienteValor : ModelBase
    {
        /// <summary>
        /// ID da empresa
        /// </summary>
        [JsonProperty("empresa_id")]
        [SQLite.Column("empresa_id")]
        [ReferenciaModel(typeof(Empresas.Empresa))]
        public int EmpresaID { get; set; }


        /// <summary>
        /// <see cref="CampoExtraCliente"/>
        /// </summary>
        [JsonProperty("campo_custom_id")]
        [SQLite.Column("campo_custom_id")]
        [ReferenciaModel(typeof(CampoExtraCliente))]
        public int CampoExtraId { get; set; }


        /// <summary>
        /// <see cref="Cliente"/>
        /// </summary>
        [SQLite.Column("cliente_id")]
        [ReferenciaModel(typeof(Cliente))]
        public int ClienteId { get; set; }


        /// <summary>
        /// <see cref="CampoExtraClienteItemLista"/>
        /// </summary>
        [JsonProperty("item_lista")]
        [SQLite.Column("item_lista")]
        [ReferenciaModel(typeof(CampoExtraClienteItemLista))]
        public int? ItemLista { get; set; }


        /// <summary>
        /// <see cref="CampoExtraClienteItemLista"/>
        /// </summary>
        [JsonProperty("item_lista__valor")]
        [SQLite.Column("item_lista__valor")]
        public string ItemListaValor { get; set; }


        /// <summary>
        /// Valor do campo extra em caso de CampoExtraTipo.TEXT ou CampoExtraTipo.LIST
        /// </summary>
        [JsonProperty("valor_texto")]
        [SQLite.Column("valor_texto")]
        public string ValorTexto { get; set; }


        /// <summary>
        /// Valor do campo extra em caso de CampoExtraTipo.NUMBER
        /// </summary>
        [JsonProperty("valor_decimal")]
        [SQLite.Column("valor_decimal")]
        public decimal? ValorDecimal { get; set; }


        /// <summary>
        /// Valor do campo extra em caso de CampoExtraTipo.DATE
        /// </summary>
        [JsonProperty("valor_data")]
        [SQLite.Column("valor_data")]
        public System.DateTime? ValorData { get; set; }


        /// <summary>
        /// Valor do campo extra em caso de CampoExtraTipo.FILE
        /// </summary>
        [JsonProperty("valor_arquivo")]
        [SQLite.Column("valor_arquivo")]
        public string ValorArquivo { get; set; }

        
        /// <summary>
        /// Nome do arquivo em caso de CampoExtraTipo.FILE
        /// </summary>
        [JsonProperty("nome_arquivo")]
        [SQLite.Column("nome_arquivo")]
        public string NomeArquivo { get; set; }


        /// <summary>
        /// Field type kept next to the value so the value column to read can be chosen without
        /// loading the field: per the comments above, TEXT and LIST use ValorTexto, NUMBER uses
        /// ValorDecimal, DATE uses ValorData, and FILE uses ValorArquivo plus NomeArquivo. It is
        /// read from and written to JSON as "campo__tipo" and stored in its own column. ClienteId
        /// has no JsonProperty, so with opt-in serialization it never comes from or goes to JSON
        /// and must be set locally.
        /// </summary>
        [JsonProperty("campo__tipo")]
        [SQLite.Column("campo__tipo")]
        public string CampoTipo { get; set; }

        /// <summary>
        /// Nome do campo extra (ex: Qdtade Vendas no cadastro, Última vez que esteve aqui com Q maiusculo)
        /// </summary>
        [JsonProperty("nome_campo_custom")]
        [SQLite.Column("nome_campo_custom")]
        public string NomeCampoExtra { get; set; }


        /// <summary>
        /// Flag que indica se o campo custom é excluído
        /// </summary>
        [JsonProperty("excluido")]
        [SQLite.Column("excluido")]
        public bool Excluido { get; set; }
    }
}
