/*
 * Mutable IRegraItemPedidoConsolidada record joining an item id and a rule id with the policy
 * name, the maximum and applied discounts, and two flags.
 */
namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class RegraItemPedidoConsolidadaStruct: IRegraItemPedidoConsolidada
    {
        public int ItemPedidoID { get; set; }

        public int RegraID { get; set; }

        public string NomeDaPolitica { get; set; }

        public decimal DescontoMaximo { get; set; }

        public decimal DescontoAplicado { get; set; }

        public bool Editavel { get; set; }

        public bool MovimentaSaldoFlex { get; set; }
    }
}
