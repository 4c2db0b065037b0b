/*
 * Kinds of update that trigger a view model refresh.
 */
namespace Core.Pedidos.ViewModels
{
    public enum TipoAtualizacao
    {
        SelecionarItemVariacao,
        SelecionarProduto,
        AtualizarQuantidade
    }
}
