/*
 * How a price table applies: standard, surcharge, discount or free.
 */
namespace Core.Pedidos.Modelo.ItemPedido
{
    public enum TipoPrecoTabela
    {
        TabelaPadrao, Acrescimo, Desconto, Livre
    }
}
