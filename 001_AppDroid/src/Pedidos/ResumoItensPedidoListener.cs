/*
 * Drives the order summary's header shadow from the item list's scroll state, but only while the
 * bottom sheet is expanded. In any other sheet state, scroll changes are ignored and the shadow
 * stays as the sheet callbacks left it.
 */
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.BottomSheet;

namespace App.Droid.Pedidos
{
    public class ResumoItensPedidoListener : RecyclerView.OnScrollListener
    {
        private readonly IResumoItensPedidoScrollListener _resumoItensPedidoScrollListener;
        private readonly BottomSheetBehavior _bottomSheetBehavior;

        public ResumoItensPedidoListener(IResumoItensPedidoScrollListener resumoItensPedidoScrollListener, BottomSheetBehavior bottomSheetBehavior)
        {
            _resumoItensPedidoScrollListener = resumoItensPedidoScrollListener;
            _bottomSheetBehavior = bottomSheetBehavior;
        }

        public override void OnScrollStateChanged(RecyclerView recyclerView, int newState)
        {
            base.OnScrollStateChanged(recyclerView, newState);

            // The sheet's state is read at each scroll-state change, not cached.
            if(_bottomSheetBehavior.State != BottomSheetBehavior.StateExpanded) return;
            
            switch (newState)
            {
                // Idle, dragging and settling all show the shadow; any other value would hide it.
                case 0: //RecyclerView.ScrollStateIdle
                case 1: //RecyclerView.ScrollStateDragging
                case 2: //RecyclerView.ScrollStateSettling
                    _resumoItensPedidoScrollListener.ExibirSombraDoPainel();
                    break;
                default:
                    _resumoItensPedidoScrollListener.EsconderSombraDoPainel();
                    break;
            }
        }
    }
}
