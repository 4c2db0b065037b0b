// Stand-in for AndroidX.AppCompat.Widget.Toolbar (androidx.appcompat): keeps its title, subtitle, icons and menu;
// PerformNavigationClick raises NavigationClick, choosing a menu item (Menu.PerformIdentifierAction) raises MenuItemClick.
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Java.Lang;

namespace AndroidX.AppCompat.Widget
{
    public class Toolbar : ViewGroup
    {
        MenuBuilder menu;
        IOnMenuItemClickListener ouvinteDoMenu;
        IOnClickListener ouvinteDaNavegacao;

        public Toolbar(Context context) : base(context) { }

        public Toolbar(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var titulo = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "title");
            if (!string.IsNullOrEmpty(titulo)) Title = Android.Host.Recursos.Resolver(titulo);
            var subtitulo = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "subtitle");
            if (!string.IsNullOrEmpty(subtitulo)) Subtitle = Android.Host.Recursos.Resolver(subtitulo);
            var icone = attrs?.GetAttributeResourceValue(LayoutInflater.NamespaceApp, "navigationIcon", 0) ?? 0;
            if (icone != 0) SetNavigationIcon(icone);
            var menuRes = attrs?.GetAttributeResourceValue(LayoutInflater.NamespaceApp, "menu", 0) ?? 0;
            if (menuRes != 0) InflateMenu(menuRes);
        }

        /// <summary>
        /// defStyleAttr is ignored in this stub; the real Toolbar takes its default styling from
        /// that theme attribute.
        /// </summary>
        public Toolbar(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected Toolbar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<NavigationClickEventArgs> NavigationClick;
        public event EventHandler<MenuItemClickEventArgs> MenuItemClick;

        public ICharSequence TitleFormatted { get; set; }
        public string Title { get => TitleFormatted?.ToString(); set => TitleFormatted = value == null ? null : new Java.Lang.String(value); }
        public ICharSequence SubtitleFormatted { get; set; }
        public string Subtitle { get => SubtitleFormatted?.ToString(); set => SubtitleFormatted = value == null ? null : new Java.Lang.String(value); }
        public Drawable NavigationIcon { get; set; }
        public string NavigationContentDescription { get; set; }
        /// <summary>The theme's overflow (three dots) icon until the app sets one, as Toolbar has.</summary>
        public Drawable OverflowIcon { get; set; } = new Android.Graphics.Drawables.DrawableDeRecurso(null);
        public Drawable Logo { get; set; }
        public int TitleTextColor { get; private set; }
        public int SubtitleTextColor { get; private set; }
        public int ContentInsetStartWithNavigation { get; set; }
        public int PopupTheme { get; set; }

        /// <summary>The toolbar's menu (its own items, or the activity's options when it is the support action bar).</summary>
        public IMenu Menu => MenuDaAtividade?.Invoke() ?? MenuInterno;

        /// <summary>The activity's options menu, shown here while this toolbar is its support action bar.</summary>
        internal Func<IMenu> MenuDaAtividade { get; set; }

        internal MenuBuilder MenuInterno
        {
            get
            {
                if (menu == null)
                {
                    menu = new MenuBuilder(Context);
                    menu.AoSelecionar = AoEscolherItem;
                }
                return menu;
            }
        }

        /// <summary>What an item of the toolbar's own menu does beyond MenuItemClick (the activity's OnMenuItemSelected when it is the action bar).</summary>
        internal Func<IMenuItem, bool> AoEscolherItemExtra { get; set; }

        /// <summary>What the navigation button does when the app set no listener of its own (Home for the action bar).</summary>
        internal Action AoNavegarExtra { get; set; }

        public void SetTitle(int resId) => Title = Context.GetString(resId);
        public void SetSubtitle(int resId) => Subtitle = Context.GetString(resId);
        public void SetTitleTextColor(Color color) => TitleTextColor = color.ToArgb();
        public void SetTitleTextColor(int color) => TitleTextColor = color;
        public void SetSubtitleTextColor(Color color) => SubtitleTextColor = color.ToArgb();
        public void SetNavigationIcon(int resId) => NavigationIcon = resId == 0 ? null : Context.GetDrawable(resId);
        public void SetNavigationIcon(Drawable icon) => NavigationIcon = icon;
        public void SetLogo(int resId) => Logo = resId == 0 ? null : Context.GetDrawable(resId);

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, MenuInterno);

        public void SetOnMenuItemClickListener(IOnMenuItemClickListener listener) => ouvinteDoMenu = listener;
        public void SetNavigationOnClickListener(IOnClickListener listener) => ouvinteDaNavegacao = listener;

        /// <summary>The user taps the navigation (up / drawer) button.</summary>
        public void PerformNavigationClick()
        {
            if (ouvinteDaNavegacao == null && NavigationClick == null)
            {
                AoNavegarExtra?.Invoke();
                return;
            }
            // Here the listener and every NavigationClick handler all run. In the Xamarin binding,
            // the event is wired through SetNavigationOnClickListener, so setting one replaces the
            // other.
            ouvinteDaNavegacao?.OnClick(this);
            NavigationClick?.Invoke(this, new NavigationClickEventArgs(this));
        }

        /// <summary>The user chooses a menu item by id (as Menu.PerformIdentifierAction does).</summary>
        public bool PerformMenuItemClick(int itemId) => Menu.PerformIdentifierAction(itemId, 0);

        bool AoEscolherItem(IMenuItem item)
        {
            // The menu works the same way here: the listener runs first, and MenuItemClick
            // handlers run only if it returns false. In the binding, the event and
            // SetOnMenuItemClickListener share one listener slot.
            if (ouvinteDoMenu != null && ouvinteDoMenu.OnMenuItemClick(item)) return true;
            var tratador = MenuItemClick;
            if (tratador != null)
            {
                var args = new MenuItemClickEventArgs(true, item);
                tratador(this, args);
                if (args.Handled) return true;
            }
            return AoEscolherItemExtra?.Invoke(item) ?? false;
        }

        public interface IOnMenuItemClickListener : IJavaObject
        {
            bool OnMenuItemClick(IMenuItem item);
        }

        public class NavigationClickEventArgs : EventArgs
        {
            public NavigationClickEventArgs(View v) { View = v; }
            public View View { get; }
        }

        public class MenuItemClickEventArgs : EventArgs
        {
            public MenuItemClickEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source) { }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs) { }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
            public int Gravity { get; set; }
        }
    }
}
