/*
 * Shows a chip's text in a popup window anchored to the chip. The layout is inflated and wrapped
 * in a focusable popup. It is then wired so that a touch on its content or a click on its close
 * button dismisses it, and each of these handlers removes itself after firing once. The close
 * button also runs the caller's callback before dismissing. The chip text is copied into the
 * layout's text view, and the popup is shown last, so all handlers are in place before it appears.
 */
using Android.Content.Res;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Chip;
using System;

namespace App.Droid.Extensions
{
    public static class ChipShowExpandable
    {
        /// <summary>
        /// Overload that uses the DrawerItem layout. A layout passed to the other overload must
        /// contain views with ids btFecharDrawerItem and tvTextoDrawerItem, since both are looked
        /// up and used without null checks.
        /// </summary>
        public static PopupWindow ShowExpandable(this Chip @this, LayoutInflater layoutInflater, Action closeClicked)
            => @this.ShowExpandable(layoutInflater, Resource.Layout.DrawerItem, closeClicked);

        public static PopupWindow ShowExpandable(this Chip @this, LayoutInflater layoutInflater, int layoutId, Action closeClicked)
        {
            var view = layoutInflater.Inflate(layoutId, null);

            PopupWindow popupWindow = CriarPopupWindow(view);

            ConfigurarEventoDeFecharAoTocarForaDoExpandable(popupWindow, view);
            ConfigurarEventoDeCliqueNoBotaoDeFecharDoExpandable(popupWindow, view, closeClicked);
            ConfigurarTextoDoExpandable(@this, view);

            InvocarShowAsDropDown(@this, popupWindow);

            return popupWindow;
        }

        /// <summary>
        /// Creates a focusable popup sized to its content. OverlapAnchor lets the popup cover the
        /// chip instead of sitting strictly below it.
        /// </summary>
        private static PopupWindow CriarPopupWindow(View view)
            => new PopupWindow(view, ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, true) { Elevation = 25, OverlapAnchor = true };

        private static void ConfigurarEventoDeFecharAoTocarForaDoExpandable(PopupWindow popupWindow, View view)
        {
            // The handler is declared as null first so the lambda can refer to itself and
            // unsubscribe.
            EventHandler<View.TouchEventArgs> viewOnTouch = null;

            viewOnTouch = (sender, args) =>
            {
                popupWindow.Dismiss();
                // Handled marks the touch as consumed so it is not passed on.
                args.Handled = true;
                view.Touch -= viewOnTouch;
            };

            view.Touch += viewOnTouch;
        }

        private static void ConfigurarEventoDeCliqueNoBotaoDeFecharDoExpandable(PopupWindow popupWindow, View view, Action closeClicked)
        {
            View fecharView = view.FindViewById(Resource.Id.btFecharDrawerItem);

            EventHandler onClick = null;

            onClick = (sender, args) =>
            {
                closeClicked();
                popupWindow.Dismiss();
                fecharView.Click -= onClick;
            };

            fecharView.Click += onClick;
        }

        private static void ConfigurarTextoDoExpandable(Chip chip, View view)
            => view.FindViewById<TextView>(Resource.Id.tvTextoDrawerItem).Text = chip.Text;

        private static void InvocarShowAsDropDown(Chip chip, PopupWindow popupWindow)
        {
            try
            {
                // Shows the popup anchored to the chip with zero offsets and centre gravity.
                popupWindow.ShowAsDropDown(chip, 0, 0, GravityFlags.Center);
            }
            catch (WindowManagerBadTokenException exception)
            {
                // A bad-token error means the window has no valid token yet. It is logged with
                // guidance about calling this only after the activity is running, then rethrown
                // unchanged.
                Android.Util.Log.Error(nameof(ChipShowExpandable), exception, "Certifique-se de chamar este método depois que sua atividade for iniciada e executada.");
                throw;
            }
        }
    }
}
