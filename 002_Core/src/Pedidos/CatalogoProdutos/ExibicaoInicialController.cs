/*
 * Prices a catalog item under the order's commercial policies in the background for its first
 * display. When the price changed, it swaps in the recalculated order item and raises
 * ItemCatalogoAtualizado. Pending work is tracked per product ID in a concurrent map of
 * cancellation sources. Each new request for a product cancels the previous one, and
 * CancelarAsyncTasksVencidas cancels it from outside. A cancelled run leaves the catalog item
 * untouched.
 */
using System;
using System.Collections.Concurrent;
using System.Threading;
using System.Threading.Tasks;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Usecases;
using Core.Produtos;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.Pedidos.CatalogoProdutos
{
    public class ExibicaoInicialController
    {
        public event EventHandler<ItemCatalogoAtualizadoEventArgs> ItemCatalogoAtualizado;

        /// <summary>
        /// Keyed by product ID, holding the source of the latest request for that product until it
        /// is cancelled and removed.
        /// </summary>
        private ConcurrentDictionary <int, CancellationTokenSource> _tokenSources = new ConcurrentDictionary<int, CancellationTokenSource>();

        public async Task AplicarPoliticaAoPrecoDoItemPelaPrimeiraVezAsync(Pedido pedido, ItemCatalogo itemCatalogo)
        {
            // Orders that ignore policies keep the item's current price and never raise the event.
            if(!pedido.PoliticasDevemSerConsideradas)
            {
                return;
            }

            var token = RenovarTokenDeCancelamento(itemCatalogo.Produto);
            
            try
            {
                var (item, houveAlteracao) = await InvocarUsecase(pedido, itemCatalogo, token);

                if (houveAlteracao)
                {
                    itemCatalogo.ItemPedido = (ItemPedido)item;
                    ItemCatalogoAtualizado?.Invoke(this, itemCatalogo);
                }
            }
            catch(OperationCanceledException)
            {
                // Operation cancelado pelo usuario, utilizar o itemCatalogo original
            }
        }

        public void CancelarAsyncTasksVencidas(IProduto produto)
        {
            CancelarTokenDeCancelamento(produto);
        }

        private async static Task<(IItemPedido, bool)> InvocarUsecase(Pedido pedido, ItemCatalogo itemCatalogo, CancellationToken token)
        {
            return await AppTask.Run(async () =>
            {
                var usecase = CalcularPrecoDoItemParaExibicaoInicialNoCatalogoFactory.Make(new PoliticaDeDescontosGatewaySQLite());
                
                // Checked after building the use case, so a request superseded in the meantime
                // stops before any pricing runs.
                token.ThrowIfCancellationRequested();

                return await usecase.ExecutarAsync(pedido, itemCatalogo.ItemPedido, token);
            }, token);
        }

        private CancellationToken RenovarTokenDeCancelamento(IProduto produto)
        {
            CancelarTokenDeCancelamento(produto);
            
            var tokenSource = new CancellationTokenSource();
            _tokenSources.TryAdd(produto.ID, tokenSource);

            return tokenSource.Token;
        }

        private void CancelarTokenDeCancelamento(IProduto produto)
        {
            // The null checks cover another thread removing the entry between ContainsKey and
            // TryRemove.
            if (_tokenSources.ContainsKey(produto.ID))
            {
                _tokenSources.TryRemove(produto.ID, out var tokenSource);
                tokenSource?.Cancel();
                tokenSource?.Dispose();
            }
        }
    }
}
