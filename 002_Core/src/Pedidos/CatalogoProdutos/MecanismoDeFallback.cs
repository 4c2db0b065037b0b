/*
 * Caches the catalog's items for the current order in the logged company's database row so they
 * can be restored later. Saves are debounced: each GravarItemsFallback call cancels the pending
 * one through the shared token source and then waits half a second. Only the last call in a burst
 * therefore writes. Items are stored as JSON with full type names, and RecuperarItemsFallback
 * reads them back with the same setting. ZerarItemsFallback cancels any pending save before
 * clearing the cache.
 */
using System;
using System.Collections.Concurrent;
using System.Linq.Expressions;
using System.Threading;
using System.Threading.Tasks;
using static Core.Infraestrutura.Database.MobileBD;
using Core.Infraestrutura.Utils;
using Newtonsoft.Json;

namespace Core.Pedidos.CatalogoProdutos
{
    public class MecanismoDeFallback
    {
        private CancellationTokenSource _tokenSource;

        public async Task GravarItemsFallback(IPedido pedido, ConcurrentDictionary<int, ItemCatalogo> itensDoCatalogo, IDeviceContext context)
        {
            try
            {
                var token = RenovarTokenDeCancelamento();

                // Delay para não travar a digitação mais de 0.5s
                await Task.Delay(TimeSpan.FromSeconds(0.5), token).ConfigureAwait(false);

                // Covers a cancellation that arrives just as the delay ends; a cancellation during
                // the delay throws instead and lands in the empty catch below.
                if (token.IsCancellationRequested)
                {
                    return;
                }

                GravarItemsSessao(pedido, itensDoCatalogo, token);
            }
            catch(OperationCanceledException) { }
            catch(Exception ex)
            {
                // Any other failure is only logged, so the returned task still completes normally.
                DevLogGateway.LogarErro(ex);
            }
        }

        public void ZerarItemsFallback()
        {
            CancelarTokenDeCancelamento();
            Sessao.sessao.EmpresaLogada.LimparCacheDoCatalogo();
        }

        private void GravarItemsSessao(IPedido pedido, ConcurrentDictionary<int, ItemCatalogo> itensDoCatalogo, CancellationToken token)
        {
            var listaDosItensSerializada = JsonConvert.SerializeObject(itensDoCatalogo, Formatting.Indented, new JsonSerializerSettings
            {
                TypeNameHandling = TypeNameHandling.All
            });

            // A newer call may have cancelled this one during serialization; skipping the write
            // keeps a superseded snapshot from being stored.
            if(token.IsCancellationRequested)
            {
                return;
            }

            bd.database.Execute(
                "UPDATE vendas_empresa SET cache_pedido_catalogo = ?, cache_itens_catalogo = ? WHERE id = ?",
                pedido.ID,
                listaDosItensSerializada,
                Sessao.sessao.EmpresaLogada.ID
            );
        }

        public bool PossuiItensDeFallback()
        {
            var empresaLogada = Sessao.sessao.EmpresaLogada;
            // A cache counts as present only when CachePedidoCatalogo is above zero.
            return empresaLogada.CachePedidoCatalogo > 0;
        }

        public ConcurrentDictionary<int, ItemCatalogo> RecuperarItemsFallback()
        {
            var empresaLogada = Sessao.sessao.EmpresaLogada;

            if(!PossuiItensDeFallback())
            {
                return null;
            }

            try
            {
                // The as cast yields null when the JSON holds another type, and a parse failure is
                // logged and also gives null, so callers must handle null.
                return JsonConvert.DeserializeObject(empresaLogada.CacheItensCatalogo, new JsonSerializerSettings
                {
                    TypeNameHandling = TypeNameHandling.All
                }) as ConcurrentDictionary<int, ItemCatalogo>;
            }
            catch(Exception ex)
            {
                DevLogGateway.LogarErro(ex);
                return null;
            }
        }

        private CancellationToken RenovarTokenDeCancelamento()
        {
            CancelarTokenDeCancelamento();
            
            _tokenSource = new CancellationTokenSource();

            return _tokenSource.Token;
        }

        private void CancelarTokenDeCancelamento()
        {
            _tokenSource?.Cancel();
            _tokenSource?.Dispose();
            _tokenSource = null;
        }
    }
}
