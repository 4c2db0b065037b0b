/*
 * Contract resolving a product image URL per company, in both async and blocking forms.
 */
using System.Threading.Tasks;

namespace Core.Produtos.Imagens
{
    public interface IObterUrlDaImagemDoProduto
    {
        Task<string> ExecutarAsync(int empresaId, int produtoId);

        string Executar(int empresaId, int produtoId);
    }
}
