/*
 * Marker item for the back-to-top cell, kept last in the footer list.
 */
namespace App.Droid.Clientes.NotasFiscais.Models
{
    public class NotaFiscalFooterVoltarAoTopo : NotaFiscalFooterItemBase
    {
        public NotaFiscalFooterVoltarAoTopo() { }
    }
}
