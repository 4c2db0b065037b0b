/*
 * Holds the price of one product in one price table for a company. It is mapped to a SQLite table
 * and serialized to JSON with only the marked properties. The reference attributes name the model
 * each foreign key points to.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Produtos;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.TabelasDePreco
{
    [Table("representadas_produtotabelapreco")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProdutoTabelaPreco : ModelBase
    {
        [Column("produto_id")]
        [JsonProperty("produto_id")]
        [ReferenciaModel(typeof(Produto))]
        public int ProdutoID { get; set; }

        [Column("tabela_id")]
        [JsonProperty("tabela_id")]
        [ReferenciaModel(typeof(TabelaPreco))]
        public int TabelaPrecoID { get; set; }

        [Column("preco")]
        [JsonProperty("preco")]
        public decimal Preco { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }
    }
}
