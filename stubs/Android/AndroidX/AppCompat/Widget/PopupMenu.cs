// Stand-in for AndroidX.AppCompat.Widget.PopupMenu (androidx.appcompat): a menu anchored to a view; Show puts it on the
// device as the current dialog, choosing an item (Menu.PerformIdentifierAction) raises MenuItemClick and closes it.
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;

namespace AndroidX.AppCompat.Widget
{
    public class PopupMenu : Java.Lang.Object
    {
        readonly Context contexto;
        readonly MenuBuilder menu;
        IOnMenuItemClickListener ouvinte;

        public PopupMenu(Context context, View anchor) : this(context, anchor, (int)GravityFlags.NoGravity) { }

        public PopupMenu(Context context, View anchor, int gravity)
        {
            contexto = context;
            Anchor = anchor;
            Gravity = gravity;
            menu = new MenuBuilder(context) { AoSelecionar = AoEscolher };
        }

        protected PopupMenu(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;
        public event EventHandler<DismissEventArgs> DismissEvent;

        public View Anchor { get; }
        public int Gravity { get; set; }
        public IMenu Menu => menu;
        public MenuInflater MenuInflater => new MenuInflater(contexto);
        public bool Mostrando { get; private set; }

        public void Inflate(int menuRes) => MenuInflater.Inflate(menuRes, menu);

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => ouvinte = listener;

        public void Show()
        {
            if (Mostrando) return;
            Mostrando = true;
            Android.Host.Dispositivo.MostrarDialogo(this, contexto);
        }

        public void Dismiss()
        {
            if (!Mostrando) return;
            Mostrando = false;
            Android.Host.Dispositivo.FecharDialogo(this);
            DismissEvent?.Invoke(this, new DismissEventArgs(this));
        }

        /// <summary>The user chooses an item by id.</summary>
        public bool PerformMenuItemClick(int itemId) => menu.PerformIdentifierAction(itemId, 0);

        bool AoEscolher(IMenuItem item)
        {
            // Both the listener and the MenuItemClick handlers run here; in the Xamarin binding
            // the event is wired through that same listener, so setting one replaces the other.
            bool tratado = ouvinte?.OnMenuItemClick(item) ?? false;
            var tratador = MenuItemClick;
            if (tratador != null)
            {
                var args = new MenuItemClickEventArgs(true, item);
                tratador(this, args);
                tratado |= args.Handled;
            }
            Dismiss();
            return tratado;
        }

        public override string ToString() => "PopupMenu";

        public interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public class DismissEventArgs : EventArgs
        {
            public DismissEventArgs(PopupMenu menu) { Menu = menu; }
            public PopupMenu Menu { get; }
        }
    }
}
