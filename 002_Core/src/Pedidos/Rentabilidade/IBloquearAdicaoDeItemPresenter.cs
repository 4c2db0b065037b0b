/*
 * Tells the UI to block adding an item with bad profitability.
 */
namespace Core.Pedidos.Rentabilidade
{
    public interface IBloquearAdicaoDeItemPresenter
    {
        void BloqueiaAdicaoDeItemComRentabilidadeRuim();
    }
}
