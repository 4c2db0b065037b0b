/*
 * Watches the catalogue list while it scrolls. When a drag starts on a short screen it closes the
 * search keyboard. With optimised loading on, it tells the catalogue adapter whether scrolling has
 * stopped and which rows are visible. It runs a callback once the last row is fully on screen. It
 * reads the catalogue activity's internal list and adapter fields directly, so those must be set
 * before it receives scroll events.
 */
using Android.Content.Res;
using AndroidX.RecyclerView.Widget;
using System;

namespace App.Droid.Produtos
{
    internal class CatalogoProdutoOnScrollListener : RecyclerView.OnScrollListener
    {
        private readonly CatalogoProdutos _catalogoProdutos;
        private readonly Action _atingiuOFimDaListagemCallback;

        public CatalogoProdutoOnScrollListener(CatalogoProdutos catalogoProdutos, Action atingiuOFimDaListagemCallback)
        {
            _catalogoProdutos = catalogoProdutos;
            _atingiuOFimDaListagemCallback = atingiuOFimDaListagemCallback;
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);

            // Screen height in density-independent units. For example, 1920 px at density 3.0
            // gives 640, so the keyboard stays open, while 1280 px at 2.5 gives 512, so a drag
            // closes it.
            var alturaEmPixelsEmDPI = (int)Math.Floor(Resources.System.DisplayMetrics.HeightPixels / _catalogoProdutos.Resources.DisplayMetrics.Density);

            if (newState == RecyclerView.ScrollStateDragging && alturaEmPixelsEmDPI < 600)
            {
                _catalogoProdutos.FecharTecladoPesquisa();
            }

            if (_catalogoProdutos._deveUtilizarCarregamentoOtimizadoDoCatalogo)
            {
                // Visible positions are sent only when scrolling comes to rest, after the adapter
                // is told scrolling ended. Any other state marks it as scrolling.
                if (newState == RecyclerView.ScrollStateIdle)
                {
                    var linearLayoutManager = (LinearLayoutManager)_catalogoProdutos._listagemCatalogo.GetLayoutManager();
                    var posicaoPrimeiroItem = linearLayoutManager.FindFirstVisibleItemPosition();
                    var posicaoUltimoItem = linearLayoutManager.FindLastVisibleItemPosition();
                    _catalogoProdutos._catalogoProdutosAdapter.AtualizarEstadoDaRolagem(true);
                    _catalogoProdutos._catalogoProdutosAdapter.AtualizarPosicoes(posicaoPrimeiroItem, posicaoUltimoItem);
                    return;
                }
                _catalogoProdutos._catalogoProdutosAdapter.AtualizarEstadoDaRolagem(false);
            }
        }
        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            // The cast needs a GridLayoutManager. The LinearLayoutManager cast in the state
            // handler also works on it, because the grid manager derives from it.
            var layoutManager = ((GridLayoutManager)recyclerView.GetLayoutManager());
            var ultimaPosicaoRenderizadaNoRecycleV3 = layoutManager.FindLastCompletelyVisibleItemPosition() + 1;

            // True when the last item is completely visible, e.g. 20 items with index 19 fully
            // shown gives 19 + 1 = 20. This is checked on every scroll callback, so the callback
            // can run several times while the end stays in view. With no items, the -1 "no
            // position" result plus one also equals 0.
            if (layoutManager.ItemCount == ultimaPosicaoRenderizadaNoRecycleV3)
            {
                _atingiuOFimDaListagemCallback();
            }
        }
    }
}
