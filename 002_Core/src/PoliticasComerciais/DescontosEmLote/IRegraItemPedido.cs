/*
 * Links an order item to a rule, with the discount applied and the rule data.
 */
namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IRegraItemPedido
    {
        decimal Desconto { get; set; }
        int RegraID { get; set; }
        int ItemPedidoID { get; set; }
        RegraDeDescontoStruct Regra { get; set; }
    }
}
