/*
 * Common base type for every item kept in the footer adapter's list.
 */
namespace App.Droid.Clientes.NotasFiscais.Models
{
    public class NotaFiscalFooterItemBase
    {
        public NotaFiscalFooterItemBase() { }
    }
}
