/*
 * Maps a category row of the representadas_categoria table for SQLite-net and for JSON.
 * Serialization is opt-in, so only members tagged JsonProperty are sent, under the same names as
 * the columns.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Categorias
{
    [Table("representadas_categoria")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Categoria : ModelBase, ICategoria
    {
        /// <summary>
        /// The NOCASE collation makes SQLite compare and sort names without regard to ASCII letter
        /// case.
        /// </summary>
        [Column("nome"), Collation("NOCASE")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// Null marks a root category, and GerarArvoreDeCategoria returns such categories as tree
        /// roots.
        /// </summary>
        [Column("categoria_pai_id")]
        [JsonProperty("categoria_pai_id")]
        [ReferenciaModel(typeof(Categoria))]
        public int? CategoriaPaiID { get; set; }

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
    }
}
