/*
 * Outcome of a limit check: surcharge exceeded, discount exceeded, or neither.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    public enum LimiteDeDescontoEnum
    {
        Acrescimo,
        Desconto,
        NaoExtrapolou
    }
}
