/*
 * Opens the flex balance details dialog for an order: a generated order gets the order dialog, and
 * anything else gets the catalog quote dialog. Each path computes its view state on a thread-pool
 * task, then shows the dialog through the activity's fragment manager.
 */
using AndroidX.AppCompat.App;
using AndroidX.Lifecycle;
using System.Threading.Tasks;
using Core.Pedidos;
using Core.SaldoFlex.UI.Usecases;

namespace App.Droid.SaldoFlex.Usecases
{
    public static class ApresentarDialogDetalhesSaldoFlexUseCase
    {
        public static async Task Executar(AppCompatActivity activity, Pedido pedidoClonado)
        {
            if (pedidoClonado.Gerado)
            {
                await ApresentarDialogDetalhesSaldoFlexCatalogoPedidoAsync(activity, pedidoClonado);
                return;
            }
            
            await ApresentarDialogDetalhesSaldoFlexCatalogoOrcamentoAsync(activity, pedidoClonado);
        }
        
        private static async Task ApresentarDialogDetalhesSaldoFlexCatalogoPedidoAsync(
            AppCompatActivity activity, 
            IPedido pedidoClonado
        )
        {
            // The core use case runs off the UI thread. The await resumes on the captured
            // synchronization context, which is the UI thread when called from it.
            var viewState = await Task.Run(() =>
                ObterDetalhesSaldoFlexPedidoUseCase.Executar(pedidoClonado));

            // If the activity dropped below Started while the task ran, the result is discarded
            // rather than committing a fragment to a stopped activity.
            if (!activity.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started))
                return;

            DialogDetalhesSaldoFlexPedido
                .Make(viewState)
                .Show(activity.SupportFragmentManager, null);
        }
        
        private static async Task ApresentarDialogDetalhesSaldoFlexCatalogoOrcamentoAsync(
            AppCompatActivity activity, 
            IPedido pedidoClonado
        )
        {
            var viewState = await Task.Run(() =>
                ObterDetalhesSaldoFlexCatalogoOrcamentoUseCase.Executar(pedidoClonado));

            if (!activity.Lifecycle.CurrentState.IsAtLeast(Lifecycle.State.Started))
                return;

            DetalheSaldoFlexCatalogoOrcamento
                .Make(viewState)
                .Show(activity.SupportFragmentManager, null);
        }
    }
}
