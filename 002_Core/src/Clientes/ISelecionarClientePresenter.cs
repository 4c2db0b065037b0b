/*
 * Callbacks raised when a chosen client lacks access to something an existing order uses.
 */
namespace Core.Clientes
{
    public interface ISelecionarClientePresenter
    {
        void SemAcessoARepresentadaDoPedido();
        void SemAcessoATabelasDePrecosDoPedido();
        void SemAcessoACondicaoDePagamento();
        void SemAcessoCategoriaVendidaPedido();
    }
}
