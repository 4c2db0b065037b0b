/*
 * Marker item: its type alone selects the loading cell in the footer.
 */
namespace App.Droid.Clientes.NotasFiscais.Models
{
    public class NotaFiscalFooterCarregando : NotaFiscalFooterItemBase
    {
        public NotaFiscalFooterCarregando() { }
    }
}
