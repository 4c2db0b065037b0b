/*
 * Mutable IRegraItemPedido record of a discount applied by one rule to one order item.
 */
namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class RegraItemPedidoStruct: IRegraItemPedido
    {
        public decimal Desconto { get; set; }

        public int RegraID { get; set; }

        public int ItemPedidoID { get; set; }

        /// <summary>
        /// May be null; CalculadoraDeSugestoes skips entries that lack it.
        /// </summary>
        public RegraDeDescontoStruct Regra { get; set; }

        public int PedidoID { get; set; }

        public int EmpresaID { get; set; }

        public bool Excluido { get; set; }
    }
}
