/*
 * Contract resolving the image path string for a product id.
 */
namespace Core.Produtos.Imagens
{
    public interface IObterCaminhoDaImagemDoProdutoGateway
    {
        string Executar(int produtoId);
    }
}
