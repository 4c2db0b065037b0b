/*
 * Marker item whose type makes the footer show the see-more cell.
 */
namespace App.Droid.Clientes.NotasFiscais.Models
{
    public class NotaFiscalFooterVerMais : NotaFiscalFooterItemBase
    {
        public NotaFiscalFooterVerMais() { }
    }
}
