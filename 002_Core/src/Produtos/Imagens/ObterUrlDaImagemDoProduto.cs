/*
 * Finds the remote URL, not a local path, of a product's first image for a given company.
 * ExecutarAsync runs the same lookup through AppTask.Run.
 */
using Core.Infraestrutura.Threading.Tasks;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Produtos.Imagens
{
    public class ObterUrlDaImagemDoProduto : IObterUrlDaImagemDoProduto
    {
        public async Task<string> ExecutarAsync(int empresaId, int produtoId)
        {
            return await AppTask.Run(() => { return Executar(empresaId, produtoId); });
        }

        public string Executar(int empresaId, int produtoId)
        {
            var gateway = ProdutoGatewaySQLiteFactory.Make(empresaId);

            var imagemProduto = gateway
                .BuscarImagens(produtoId, true)
                .FirstOrDefault();

            return ObterUrlDaImagem(imagemProduto);
        }

        /// <summary>
        /// Returns null when the product has no image or its file record is not found; otherwise
        /// returns the file record's ImagemUrl.
        /// </summary>
        private string ObterUrlDaImagem(ImagemProduto imagemProduto)
        {
            if (imagemProduto == null)
            {
                return null;
            }

            var imagemProdutoArquivo = Infraestrutura.Database.MobileBD.bd.GetItem<ArquivoImagemProduto>(imagemProduto.ArquivoID);

            if (imagemProdutoArquivo == null)
            {
                return null;
            }

            return imagemProdutoArquivo.ImagemUrl;
        }
    }
}
