/*
 * Fetches one page of a customer's invoices with an authenticated GET, a 20-second timeout and the
 * mobile identification URL, then wraps the reply in a ModeloNotaFiscal.
 */
using System;
using System.Threading.Tasks;
using Core.Clientes.NotasFiscais.Interfaces;
using Core.Clientes.NotasFiscais.Responses;
using Core.Infraestrutura.Requisicoes;

namespace Core.Clientes.NotasFiscais
{
    public class NotaFiscalService : INotaFiscalService
    {
        public async Task<ModeloNotaFiscal> ObterNotasFiscaisAsync(int clienteId, int pagina)
        {
            var response = await BuscarNotasFiscaisDoClienteAsync(clienteId, pagina);
            return new ModeloNotaFiscal(response);
        }

        static async Task<NotaFiscalResponse> BuscarNotasFiscaisDoClienteAsync(int clienteId, int pagina)
        {
            var url = await ObterUrlDaApi.ExecutarAsync($"notas-fiscais-cliente/{clienteId}/");
            // The page travels as an extra query parameter appended after the identified URL, e.g.
            // page 2 ends the URL with "&pagina=2".
            return await RequisicaoFlurl
                .Criar($"{GerarIdentificacaoMobile.Executar(url)}&pagina={pagina}")
                .ComTimeout(TimeSpan.FromSeconds(20))
                .AdicionarHeadersDeAutenticacao()
                .GetJson<NotaFiscalResponse>();
        }
    }
}
