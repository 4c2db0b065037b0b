/*
 * Drives the paged invoice list of one customer: each BuscarNotasFiscaisAsync call loads the page
 * in _proximaPagina, appends the mapped items to Itens and keeps the next page the server reports.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Core.Clientes.NotasFiscais.Interfaces;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Pedidos;

namespace Core.Clientes.NotasFiscais
{
    public class NotaFiscalViewModelCore
    {
        readonly int _clienteId;
        int? _proximaPagina;
        readonly INotaFiscalService _notaFiscalServiceService;
        public List<NotaFiscalModel> Itens { get; private set; }
        public bool PossuiProximaPagina => _proximaPagina.HasValue;
        readonly IPedidoGateway _pedidoGateway;

        public NotaFiscalViewModelCore(int clienteId, int empresaId)
        {
            _clienteId = clienteId;
            // Starting at 1 makes the first call load page one; null later means no more pages.
            _proximaPagina = 1;
            _notaFiscalServiceService = NotaFiscalServiceFactory.Make();
            Itens = new List<NotaFiscalModel>();
            _pedidoGateway = PedidoGatewaySQLiteFactory.Make(empresaId);
        }

        public async Task BuscarNotasFiscaisAsync()
        {
            if (!_proximaPagina.HasValue)
            {
                return;
            }

            var modeloNotaFiscal = await _notaFiscalServiceService.ObterNotasFiscaisAsync(_clienteId, _proximaPagina.Value);
            // Updated only after a successful fetch, so a failed call leaves the page for a retry;
            // overlapping calls would read the same page.
            _proximaPagina = modeloNotaFiscal.ProximaPagina;
            var notas = NotaFiscalMapper.Map(modeloNotaFiscal, _pedidoGateway);
            Itens.AddRange(notas);
        }

        public async Task<string> BaixarPdfAsync(string pdfLink, string diretorioParaSalvarPdf, string numeroNotaFiscal)
        {
            try
            {
                var byteArray = await RequisicaoFlurl.Criar(pdfLink).GetBytes();
                var filePath = Path.Combine(diretorioParaSalvarPdf, numeroNotaFiscal + ".pdf");
                // An existing file with the same invoice number is overwritten; any failure is
                // logged and null returned instead of a path.
                File.WriteAllBytes(filePath, byteArray);
                return filePath;
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                return null;
            }
        }
    }
}
