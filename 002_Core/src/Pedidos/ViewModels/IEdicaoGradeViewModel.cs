/*
 * Contract for the grade editing screen. It selects and clears variation items by variation id and
 * item id, and selects products by id. It also answers queries about the current selection and
 * footer state. Most changes are async, but SelecionarTodosOsItensDaVariacao, SelecionarProduto
 * and RemoverSelecaoProduto return void.
 */
using System.Threading.Tasks;

namespace Core.Pedidos.ViewModels
{
    public interface IEdicaoGradeViewModel
    {
        Task SelecionarItemVariacao(int variacaoId, int itemVariacaoId);
        Task RemoverSelecaoDoItemVariacao(int variacaoId, int itemVariacaoId);
        bool ItemVariacaoEstaSelecionado(int variacaoId, int itemVariacaoId);
        void SelecionarTodosOsItensDaVariacao(int variacaoId);
        Task LimparOsItensDaVariacaoSelecionada(int variacaoId);
        void SelecionarProduto(int produtoId);
        void RemoverSelecaoProduto(int produtoId);
        Task SelecionarTodosOsProdutos(bool exibirApenasOsAdicionados);
        Task LimparSelecaoDosProdutos();
        bool EstaSelecionado(int produtoId);
        Task RemoverQuantidadeDosSelecionados();
        bool DeveHabilitarBotoesDoRodapeDosProdutos();
        bool RepresentadaControlaEstoque();
    }
}
