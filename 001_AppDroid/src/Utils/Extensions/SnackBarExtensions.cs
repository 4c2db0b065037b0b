/*
 * Shows a long-duration Snackbar on the given view with a rounded, colored background. The bar is
 * placed at the bottom center and its text is centered.
 */
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using AndroidX.CoordinatorLayout.Widget;
using Core.Pedidos.Rentabilidade;
using Google.Android.Material.Snackbar;

namespace App.Droid.Utils.Extensions
{
    public static class SnackBarExtensions
    {
        public static void ExibirMensagemSnackBar(this View view, string mensagem, int cor)
        {
            var snackbar = Snackbar.Make(view, mensagem, BaseTransientBottomBar.LengthLong);

            var viewSnack = snackbar.View;

            var paintDrawable = new GradientDrawable();
            // cor is turned into a color through ColorService.ObterColor, using the view's
            // context.
            paintDrawable.SetColor(ColorService.ObterColor(view.Context, cor));
            // This radius, and the bottom margin of 32 below, are raw pixel values, not dp.
            paintDrawable.SetCornerRadius(16);
            viewSnack.Background = paintDrawable;

            // The placement changes apply only when the Snackbar sits in a CoordinatorLayout;
            // otherwise its default layout is kept.
            if (viewSnack.LayoutParameters is CoordinatorLayout.LayoutParams paramsMargin)
            {
                paramsMargin.SetMargins(0, 0, 0, 32);
                // WrapContent together with horizontal centering lets the bar shrink to its text
                // and sit in the middle instead of spanning the width.
                paramsMargin.Width = ViewGroup.LayoutParams.WrapContent;
                paramsMargin.Gravity = (int)(GravityFlags.CenterHorizontal | GravityFlags.Bottom);
                viewSnack.LayoutParameters = paramsMargin;
            }

            // snackbar_text is the Material message TextView. If it is not found, the text
            // alignment is left as it is.
            var textview = viewSnack.FindViewById<TextView>(Resource.Id.snackbar_text);
            if (textview != null)
            {
                textview.Gravity = GravityFlags.CenterHorizontal;
                textview.TextAlignment = TextAlignment.Center;
            }

            snackbar.Show();
        }
    }
}
