/*
 * How profitability is computed: disabled, by minimum price, or by discount.
 */
namespace Core.Pedidos.Rentabilidade
{
    public enum TipoRentabilidadeEnum
    {
        Desativada,
        PorPrecoMinimo,
        PorDesconto
    }
}
