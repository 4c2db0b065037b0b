// Stand-in for Google.Android.Material.Navigation.NavigationView (material): the drawer's navigation panel — its header
// views (app:headerLayout) and its menu (app:menu), whose chosen item raises NavigationItemSelected.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.Navigation
{
    public class NavigationView : FrameLayout
    {
        readonly LinearLayout _cabecalhos;
        readonly MenuBuilder _menu;
        IOnNavigationItemSelectedListener _ouvinte;

        protected NavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public NavigationView(Context context) : this(context, null) { }
        public NavigationView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public NavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _cabecalhos = new LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Vertical };
            AddView(_cabecalhos);
            _menu = new MenuBuilder(context) { AoSelecionar = Selecionar };
            var cabecalho = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "headerLayout");
            if (!string.IsNullOrEmpty(cabecalho) && cabecalho.StartsWith("@")) InflateHeaderView(AtributosXml.IdDe(cabecalho));
            var menu = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "menu");
            if (!string.IsNullOrEmpty(menu) && menu.StartsWith("@")) InflateMenu(AtributosXml.IdDe(menu));
        }

        public event EventHandler<NavigationItemSelectedEventArgs> NavigationItemSelected;

        public IMenu Menu => _menu;
        public int HeaderCount => _cabecalhos.ChildCount;
        public View GetHeaderView(int index) => _cabecalhos.GetChildAt(index);
        public void AddHeaderView(View view) => _cabecalhos.AddView(view);
        public void RemoveHeaderView(View view) => _cabecalhos.RemoveView(view);
        public View InflateHeaderView(int res)
        {
            var view = LayoutInflater.From(Context).Inflate(res, _cabecalhos, false);
            AddHeaderView(view);
            return view;
        }

        public void InflateMenu(int resId) => new MenuInflater(Context).Inflate(resId, _menu);

        public IMenuItem CheckedItem { get; private set; }
        public void SetCheckedItem(int id) => SetCheckedItem(_menu.FindItem(id));
        /// <summary>
        /// Ignores a null item and does not check that the item is in this menu, where the library
        /// throws an IllegalArgumentException for an item not in its current menu.
        /// </summary>
        public void SetCheckedItem(IMenuItem checkedItem)
        {
            if (checkedItem == null) return;
            CheckedItem = checkedItem;
            checkedItem.SetChecked(true);
        }

        public void SetNavigationItemSelectedListener(IOnNavigationItemSelectedListener listener) => _ouvinte = listener;

        /// <summary>
        /// Calls both the set listener and every event handler and ORs their results; in the
        /// Xamarin binding the event is wired through the same single listener, so setting one
        /// replaces the other.
        /// </summary>
        bool Selecionar(IMenuItem item)
        {
            bool tratado = false;
            if (_ouvinte != null) tratado = _ouvinte.OnNavigationItemSelected(item);
            if (NavigationItemSelected != null)
            {
                var args = new NavigationItemSelectedEventArgs(true, item);
                NavigationItemSelected(this, args);
                tratado |= args.Handled;
            }
            if (tratado && item.IsCheckable) CheckedItem = item;
            return tratado;
        }

        public interface IOnNavigationItemSelectedListener : IJavaObject
        {
            bool OnNavigationItemSelected(IMenuItem menuItem);
        }

        public class NavigationItemSelectedEventArgs : EventArgs
        {
            public NavigationItemSelectedEventArgs(bool handled, IMenuItem menuItem) { Handled = handled; MenuItem = menuItem; }
            public bool Handled { get; set; }
            public IMenuItem MenuItem { get; }
        }
    }
}
