/*
 * Price table model stored in SQLite and serialized as JSON. It has helpers to price a product
 * through the product price use case and to list a represented company's non-deleted tables for
 * the logged company. The nested TabelaPadrao subclass stands for the default table, which has ID
 * 0 and is built in memory rather than read.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Produtos;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;
using System.Linq;

namespace Core.TabelasDePreco
{
    [Table("representadas_tabelapreco")]
    [JsonObject(MemberSerialization.OptIn)]
    public class TabelaPreco : ModelBase, ITabelaPreco
    {
        /// <summary>
        /// Gateways treat this ID as the default table and return a new TabelaPadrao instead of
        /// querying.
        /// </summary>
        public const int ID_TABELA_PRECO_PADRAO = 0;

        public TabelaPreco()
        {
            Nome = string.Empty;
            Tipo = string.Empty;
        }

        [Column("nome")]
        [JsonProperty("nome")]
        [Indexed]
        public string Nome { get; set; }

        [Column("tipo")]
        [JsonProperty("tipo")]
        public string Tipo { get; set; }

        [Column("acrescimo")]
        [JsonProperty("acrescimo")]
        public decimal? Acrescimo { get; set; }

        [Column("desconto")]
        [JsonProperty("desconto")]
        public decimal? Desconto { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("representada_id")]
        [JsonProperty("representada_id")]
        [ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        public override string ToString()
        {
            return Nome;
        }

        public decimal BuscarPrecoProduto(IProduto produto)
        {
            // A new price use case is built on every call.
            var usecase = ObterPrecoDoProdutoUsecaseFactory.Make();
            return usecase.Executar(produto, this);
        }

        public static IEnumerable<ITabelaPreco> Buscar(Representada representada)
        {
            var empresaID = Sessao.sessao.EmpresaLogada.ID;
            var listaOrdenadaPorNome = MobileBD.bd.database.Table<TabelaPreco>()
                .Where(t => t.Excluido == false && t.RepresentadaID == representada.ID && t.EmpresaID == empresaID)
                .OrderBy(t => t.Nome)
                .ToList();

            // Re-sorts in memory by name without accents or outer spaces, so "Água" sorts among
            // the A names. OrderBy is stable, so the database's raw-name order breaks ties.
            return listaOrdenadaPorNome.OrderBy(t => Formatacao.RemoverAcentos(t.Nome.Trim()));
        }

        public class TabelaPadrao : TabelaPreco
        {
            public TabelaPadrao() : base()
            {
                this.ID = 0;
                this.Nome = "Tabela Padrão";
                this.Tipo = string.Empty;
            }
        }
    }
}
