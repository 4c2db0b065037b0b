/*
 * Turns a product image into the local file path where it is kept: the system image folder plus
 * the file record's ID and extension. The product's first image is found through the logged-in
 * company's product gateway, or by a single SQL query in ExecutarOtimizado. The async overloads
 * hand the file lookup to AppTask.Run. Every overload returns null when there is no image or no
 * file record.
 */
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using System.IO;
using System.Linq;
using Core.Infraestrutura.Threading.Tasks;
using System.Threading.Tasks;

namespace Core.Produtos.Imagens
{
    public class ObterCaminhoDaImagemDoProduto : IObterCaminhoDaImagemDoProdutoGateway
    {
        [System.Obsolete("Utilize ObterCaminhoDaImagemDoProduto.ExecutarAsync(int produtoId)")]
        public string Executar(int produtoId)
        {
            var gateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);

            // Takes the first image that BuscarImagens returns; if there is none, the overload
            // below returns null.
            var imagemProduto = gateway
                .BuscarImagens(produtoId, true)
                .FirstOrDefault();

            return Executar(imagemProduto);
        }

        [System.Obsolete("Utilize ObterCaminhoDaImagemDoProduto.ExecutarAsync(ImagemProduto imagemProduto)")]
        public static string Executar(ImagemProduto imagemProduto)
        {
            if (imagemProduto == null)
            {
                return null;
            }

            // The path is named after the file record, not the image row, so file 42 with ".jpg"
            // gives "<images folder>/42.jpg".
            var imagemProdutoArquivo = MobileBD.bd.GetItem<ArquivoImagemProduto>(imagemProduto.ArquivoID);

            if (imagemProdutoArquivo == null)
            {
                return null;
            }

            return Path.Combine(MobileBD.DefaultPathImagensSistema, imagemProdutoArquivo.ID.ToString() + imagemProdutoArquivo.ExtensaoImagem);
        }

        public static string Executar(ImagemDTO imagemDTO)
        {
            if (imagemDTO == null)
            {
                return null;
            }

            return Path.Combine(MobileBD.DefaultPathImagensSistema, imagemDTO.Id.ToString() + imagemDTO.ExtensaoImagem);
        }

        /// <summary>
        /// BuscarImagens runs on the caller's thread; only the file lookup in the other overload
        /// goes through AppTask.Run.
        /// </summary>
        public static async Task<string> ExecutarAsync(int produtoId)
        {
            var gateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);

            var imagemProduto = gateway
                .BuscarImagens(produtoId, true)
                .FirstOrDefault();

            return await ExecutarAsync(imagemProduto);
        }

        public static async Task<string> ExecutarAsync(ImagemProduto imagemProduto)
        {
            return await AppTask.Run(() =>
            {
                if (imagemProduto == null)
                {
                    return null;
                }

                var imagemProdutoArquivo = MobileBD.bd.GetItem<ArquivoImagemProduto>(imagemProduto.ArquivoID);

                if (imagemProdutoArquivo == null)
                {
                    return null;
                }

                return Path.Combine(MobileBD.DefaultPathImagensSistema, imagemProdutoArquivo.ID.ToString() + imagemProdutoArquivo.ExtensaoImagem);
            });
        }

        public static string ExecutarOtimizado(int produtoId)
        {
            // One join replaces the two separate lookups. It keeps non-deleted images of this
            // product and the logged-in company, takes the lowest ordem and, among ties, the most
            // recently changed row, and maps columns onto ImagemDTO by their aliases. The
            // arguments bind to the ? marks in order.
            var imagemDTO = MobileBD.bd.database.FindWithQuery<ImagemDTO>(
                @"SELECT arquivo.id AS Id, imagem.produto_id AS ProdutoId, arquivo.imagem_url AS ImagemUrl FROM representadas_imagemproduto imagem
                    INNER JOIN representadas_arquivoimagemproduto arquivo ON arquivo.id = imagem.arquivo_id
                    WHERE imagem.excluido = ? AND imagem.produto_id = ? AND imagem.empresa_id = ?
                    ORDER BY imagem.ordem, imagem.ultima_alteracao DESC LIMIT 1",
                    false,
                    produtoId,
                    Sessao.sessao.EmpresaLogada.ID);

            if (imagemDTO == null)
            {
                return null;
            }

            // Uses the same naming as the other overloads, so both routes point to the same file
            // for the same file record.
            return Path.Combine(MobileBD.DefaultPathImagensSistema, imagemDTO.Id.ToString() + imagemDTO.ExtensaoImagem);
        }
    }
}
