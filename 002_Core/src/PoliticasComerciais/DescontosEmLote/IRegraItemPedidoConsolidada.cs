/*
 * One row for each item and rule pair: policy name, maximum and applied discount, and the editable
 * and flex-balance flags.
 */
namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IRegraItemPedidoConsolidada
    {
        int ItemPedidoID { get; set; }
        int RegraID { get; set; }
        string NomeDaPolitica { get; set; }
        decimal DescontoMaximo { get; set; }
        decimal DescontoAplicado { get; set; }
        bool Editavel { get; set; }
        bool MovimentaSaldoFlex { get; set; }
    }
}
