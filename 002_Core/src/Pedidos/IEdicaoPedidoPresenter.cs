/*
 * Tells the order screen that its profitability configuration id has changed.
 */
namespace Core.Pedidos
{
    public interface IEdicaoPedidoPresenter
    {
        void AtualizarConfiguracaoDeRentabilidadeDoPedido(int configuracaoRentabilidadeID);
    }
}
