/*
 * Loads colaboradores as id and name pairs for a picker, with the search debounced. The
 * constructor starts an empty-text search without awaiting it. Each BuscarRegistrosAsync call
 * cancels the one before, waits 250 ms, then runs the gateway search and the mapping through
 * AppTask.Run. Assigning Colaboradores raises ColaboradoresAtualizados, so a listener gets only
 * the results of the last search that was not overtaken. A cancelled search ends quietly, with no
 * result and no exception.
 */
#nullable enable

using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.Pedidos.NovaEdicaoPedido.Listagem
{
    public class SelecionarColaboradorViewModel
    {
        private readonly IColaboradorGateway _colaboradorGateway;
        /// <summary>
        /// Stays null until the first search completes, so reading Colaboradores before then
        /// returns null.
        /// </summary>
        private List<SelecaoItem> _colaboradores = null!;
        private CancellationTokenSource? _tokenSource;

        public SelecionarColaboradorViewModel(IColaboradorGateway colaboradorGateway)
        {
            _colaboradorGateway = colaboradorGateway;

            TaskExceptions.TentarExecutar(BuscarRegistrosAsync());
        }
        
        public event Action<List<SelecaoItem>>? ColaboradoresAtualizados;
        
        public List<SelecaoItem> Colaboradores
        {
            get => _colaboradores;
            set
            {
                _colaboradores = value;
                // The event fires on every assignment, even when the new list has the same items.
                ColaboradoresAtualizados?.Invoke(value); 
            } 
        }
        
        public async Task BuscarRegistrosAsync(string pesquisa = "")
        {
            // Cancelling the older source makes its pending delay or token checks throw, so a
            // stale search never overwrites newer results.
            _tokenSource?.Cancel();
            _tokenSource = new CancellationTokenSource();
            var token = _tokenSource.Token;

            try
            {
                // Debounce: calls made less than 250 ms apart cancel each other, so only the last
                // text typed reaches the gateway.
                await Task.Delay(250, token);
                token.ThrowIfCancellationRequested();
                
                Colaboradores = await AppTask.Run(() =>
                {
                    token.ThrowIfCancellationRequested();
                    
                    var itens = _colaboradorGateway.Buscar(pesquisa);
                    token.ThrowIfCancellationRequested();

                    var seletor = itens.Select(colaborador => new SelecaoItem(colaborador.ID, colaborador.Nome)).ToList();
                    token.ThrowIfCancellationRequested();

                    return seletor;
                }, token);
            }
            catch (OperationCanceledException)
            {
            }
        }
    }

    /// <summary>
    /// Picker entry: the == and != operators compare both Id and Texto, and ToString returns Texto
    /// for display.
    /// </summary>
    public struct SelecaoItem
    {
        public int Id { get; }

        public string Texto { get; }

        public SelecaoItem(int id, string texto)  
        {
            Id = id;
            Texto = texto;
        }

        public static bool operator ==(SelecaoItem item, SelecaoItem outroItem) => item.Id == outroItem.Id && item.Texto == outroItem.Texto;

        public override string ToString() => Texto;

        public static bool operator !=(SelecaoItem item, SelecaoItem outroItem) => !(item == outroItem);
    }
}
