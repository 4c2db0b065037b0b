/*
 * Exposes one page of the invoices reply: its list of items and the next page number, which is
 * null when the server reports no further page.
 */
using System.Collections.Generic;
using Core.Clientes.NotasFiscais.Responses;

namespace Core.Clientes.NotasFiscais
{
    public class ModeloNotaFiscal
    {
        readonly NotaFiscalResponse _response;

        public ModeloNotaFiscal(NotaFiscalResponse response)
        {
            _response = response;
        }

        public int? ProximaPagina => _response.ProximaPagina;

        public List<NotaFiscalItemResponse> NotasFiscais => _response.NotasFiscais;
    }
}
