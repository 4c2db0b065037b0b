/*
 * Shows or hides the profitability indicator for a given level.
 */
namespace Core.Pedidos.Rentabilidade
{
    public interface IVisibilidadeRentabilidadePresenter
    {
        void MostrarRentabilidade(RentabilidadeEnum rentabilidade);
        void EsconderRentabilidade(RentabilidadeEnum rentabilidade);
    }
}
