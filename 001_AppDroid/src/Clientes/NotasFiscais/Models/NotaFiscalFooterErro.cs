/*
 * Footer item carrying the error text shown by the error cell.
 */
namespace App.Droid.Clientes.NotasFiscais.Models
{
    public class NotaFiscalFooterErro : NotaFiscalFooterItemBase
    {
        public string Mensagem { get; set; }

        public NotaFiscalFooterErro() { }
    }
}
