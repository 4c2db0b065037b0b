/*
 * Ties the order summary's bottom sheet animation to its drag position. While the sheet slides,
 * the arrow icon rotates, the title switches between "Ver itens" and "Fechar", and the coordinator
 * background's alpha follows the slide. When the sheet settles collapsed, the callback calls the
 * shadow-hiding action passed in by its owner.
 */
using Android.Graphics;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Google.Android.Material.BottomSheet;
using System;
using App.Droid.Extensions;

namespace App.Droid.Pedidos
{
    public class ResumoItensPedidoBottomSheetCallback : BottomSheetBehavior.BottomSheetCallback
    {
        private readonly ImageButton _iconeSeta;
        private readonly CoordinatorLayout _coordinatorLayout;
        private readonly Action _esconderSombraDoPainel;

        public ResumoItensPedidoBottomSheetCallback(View contentView, CoordinatorLayout coordinatorLayout, Action esconderSombraDoPainel)
        {
            _coordinatorLayout = coordinatorLayout;
            _esconderSombraDoPainel = esconderSombraDoPainel;

            // The background starts as the transparent color; OnSlide then drives its alpha.
            var backgroundColor = contentView.Context.ObterCor(Resource.Color.transparente);
            _coordinatorLayout.SetBackgroundColor(backgroundColor);

            _iconeSeta = contentView.FindViewById<ImageButton>(Resource.Id.iv_item_resumo_pedido_seta);
        }

        public override void OnSlide(View bottomSheet, float slideOffset)
        {
            var tvTituloPainel = bottomSheet.FindViewById<TextView>(Resource.Id.tv_titulo_painel);
            // The title flips once the sheet is past the halfway point.
            tvTituloPainel.Text = slideOffset > 0.5 ? "Fechar" : "Ver itens";
            // Example: offset 0.5 gives rotation 90, so the arrow is at 270 and the alpha is 90.
            // At offset 1 the rotation is 180, the arrow is at 360 and the alpha is 180, the same
            // alpha the fragment sets for an expanded sheet.
            var rotacao = slideOffset * 180;

            _iconeSeta.Rotation = rotacao + 180;

            _coordinatorLayout.Background.Alpha = (int)rotacao;
        }

       
        /// <summary>
        /// Only the collapsed state triggers an action; every other state is ignored here.
        /// </summary>
        public override void OnStateChanged(View bottomSheet, int newState)
        {
            if (newState == BottomSheetBehavior.StateCollapsed)
            {
                _esconderSombraDoPainel();
            }
        }
    }
}
