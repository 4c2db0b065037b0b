/*
 * Starts loading the next page as the list shows items near its end. Calls made through
 * AoExibirItemAsync never overlap a running PaginarAsync, and loading errors are logged and then
 * rethrown.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Infraestrutura.Utils;

namespace Core.Infraestrutura
{
    public sealed class PaginacaoViewModel<T>
    {
        private bool _paginando;

        public PaginacaoViewModel(int fronteira) => Fronteira = fronteira;


        public Func<Task> PaginarAsync { get; set; }
        public int Fronteira { get; }
        public List<T> Dados { get; set; }

        /// <summary>
        /// Throws if Dados was never set.
        /// </summary>
        public int NumeroDeItens => Dados.Count;

        public bool ChegouNoFimDaPagina { get; set; }

        public async Task AoExibirItemAsync(int indice)
        {
            if (ChegouNoFimDaPagina)
                return;
            if (PaginarAsync == null)
                return;
            // Paging starts only when indice + Fronteira reaches NumeroDeItens. With 40 items and
            // Fronteira 5, index 34 is ignored and index 35 triggers it.
            if (IndiceForaDaFronteira(indice))
                return;
            // Calls that arrive while a load is running are dropped, not queued.
            if (_paginando)
                return;
            await InvocarPaginarAsync(indice);
        }

        private bool IndiceForaDaFronteira(int indice) => 
            indice + Fronteira < NumeroDeItens;

        private async Task InvocarPaginarAsync(int indice)
        {
            _paginando = true;
            try
            {
                await PaginarAsync();
            }
            catch (Exception e)
            {
                LogarErroAoInvocarPaginarAsync(e, indice);
                throw;
            }
            finally
            {
                // Reset in finally so that a failed load does not block later attempts.
                _paginando = false;
            }
        }

        private void LogarErroAoInvocarPaginarAsync(Exception e, int indice)
        {
            DevLogGateway.LogarErro(e, new Dictionary<string, string>
            {
                {"TAG", "PaginacaoViewModel"},
                {"indice", indice.ToString()},
                {"Fronteira", Fronteira.ToString()},
                {"NumeroDeItens", NumeroDeItens.ToString()},
            });
        }
    }
}
