/*
 * Maps the representadas_imagemproduto table, which links a product to an image file with an order
 * position and a deleted flag, scoped by representada and company. It also offers static lookups
 * for a product's first image. The two ImagemDTO queries join the file table to get the image URL
 * and filter by the company logged in through Sessao.sessao. They sort by "ordem" and then by the
 * newest "ultima_alteracao". The third lookup reads the entity table through the SQLite LINQ API
 * and also filters by representada.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Empresas;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Produtos
{
	/// <summary>
	/// OptIn serialization means only members marked JsonProperty are serialized; every mapped
	/// column here carries one.
	/// </summary>
	[Table("representadas_imagemproduto"), JsonObject(MemberSerialization.OptIn)]
	public class ImagemProduto : Infraestrutura.ModelBase
	{
        [Column("produto_id"), JsonProperty("produto_id"),
         ReferenciaModel(typeof(Produto)), Indexed] public int ProdutoID { get; set; }
        [Column("arquivo_id"), JsonProperty("arquivo_id"),
         ReferenciaModel(typeof(ArquivoImagemProduto)), Indexed] public int ArquivoID { get; set; }
        /// <summary>
        /// Every lookup below sorts ascending on this value, so the lowest Ordem is the image that
        /// gets picked.
        /// </summary>
        [Column("ordem"), JsonProperty("ordem"), Indexed] public int Ordem { get; set; }
        /// <summary>
        /// Rows stay in the table when this is set; all three lookups here keep only rows where it
        /// is false.
        /// </summary>
        [Column("excluido"), JsonProperty("excluido")] public bool Excluido { get; set; }

        [Column("representada_id"), JsonProperty("representada_id"),
        ReferenciaModel(typeof(Representada))] public int RepresentadaID { get; set; }
        [Column("empresa_id"), JsonProperty("empresa_id"),
         ReferenciaModel(typeof(Empresa))] public int EmpresaID { get; set; }

        /// <summary>
        /// Product ids are joined straight into the IN list, so an empty sequence produces "IN ()".
        /// Returns each product's first image that is not deleted, by "ordem", as the single-product
        /// query does. The representada argument is not used in the query.
        /// </summary>
        public static IEnumerable<ImagemDTO> BuscarImagensProduto(Representada representada, IEnumerable<Produto> produtos)
        {
            // The SQL runs as soon as Query is called, and only the grouping is deferred. GroupBy
            // keeps the SQL order inside each group, so First takes the lowest ordem, and on a tie
            // the latest ultima_alteracao. Products without a non-deleted image are simply absent
            // from the result.
            return MobileBD.bd.database.Query<ImagemDTO>(@"SELECT arquivo.id AS Id, 
       						  imagem.produto_id AS ProdutoId,  
       						  arquivo.imagem_url AS ImagemUrl 
					FROM representadas_imagemproduto imagem 
                    INNER JOIN representadas_arquivoimagemproduto arquivo ON arquivo.id = imagem.arquivo_id 
                    WHERE imagem.excluido = ? 
                      AND imagem.produto_id IN (" + string.Join(",", produtos.Select(p => p.ID)) + @")  
                      AND imagem.empresa_id = ? 
                    ORDER BY imagem.ordem, imagem.ultima_alteracao DESC 
                    ", false, Sessao.sessao.EmpresaLogada.ID)
                .GroupBy(imagem => imagem.ProdutoId).Select(imagens => imagens.First());
        }

        /// <summary>
        /// Returns a single product's top image as a DTO, or null when no non-deleted image of the
        /// logged-in company matches.
        /// </summary>
        public static ImagemDTO BuscarImagemProduto(int produtoId)
        {
            // LIMIT 1 together with the same ORDER BY gives the same pick as the per-product First
            // in BuscarImagensProduto.
            return MobileBD.bd.database.FindWithQuery<ImagemDTO>(@"SELECT arquivo.id AS Id, 
       						 imagem.produto_id AS ProdutoId, 
       						 arquivo.imagem_url AS ImagemUrl  
					FROM representadas_imagemproduto imagem 
                    INNER JOIN representadas_arquivoimagemproduto arquivo ON arquivo.id = imagem.arquivo_id 
                    WHERE imagem.excluido = ? 
                      AND imagem.produto_id = ? 
                      AND imagem.empresa_id = ? 
                    ORDER BY imagem.ordem, imagem.ultima_alteracao DESC  
                    LIMIT 1", false, produtoId, Sessao.sessao.EmpresaLogada.ID);
        }
		

        /// <summary>
        /// Returns the entity itself rather than a DTO, additionally restricted to the given
        /// representada; null when nothing matches.
        /// </summary>
        public static ImagemProduto BuscarImagemProduto(int representadaId, int produtoId)
        {
            // The sort here is only by Ordem, with no ultima_alteracao tie-break, so equal Ordem
            // values may pick a different row than the DTO queries.
            return MobileBD.bd.database
                .Table<ImagemProduto>()
                .Where(i => 
                       i.Excluido == false && 
                       i.RepresentadaID == representadaId && 
                       i.EmpresaID == Sessao.sessao.EmpresaLogada.ID &&
                       i.ProdutoID == produtoId)
                .OrderBy(x => x.Ordem)
                .FirstOrDefault(img => img.ProdutoID == produtoId);
        }
    }
}
