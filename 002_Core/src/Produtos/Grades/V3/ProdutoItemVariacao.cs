using Core.Empresas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Core.Produtos.Grades.V3
{
    /// <summary>
    /// Tabela de junção: para cada produto de Grade, registra os itens da variação que devem exibidos no seu detalhe.
    /// </summary>
    [Table("representadas_produtoitemvariacao")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProdutoItemVariacao : Infraestrutura.ModelBase
    {
        /// <summary>
        /// Scoped per company, like the other variation tables.
        /// </summary>
        [Column("empresa_id"), ReferenciaModel(typeof(Empresa)), JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        [Column("produto_id"), ReferenciaModel(typeof(Produto)), JsonProperty("produto_id")]
        public int ProdutoId { get; set; }

        /// <summary>
        /// Refers to ItemVariacao.ID. There is no model reference attribute, unlike the other IDs.
        /// </summary>
        [Column("item_variacao_id"), JsonProperty("item_variacao_id")]
        public int ItemVariacaoId { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

         [Column("data_criacao"), JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }
    }
}
