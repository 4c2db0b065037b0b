// Stand-in for Google.Android.Material.BottomNavigation.BottomNavigationView (material): a bar of menu items
// (app:menu); choosing one selects it and raises ItemSelected.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Google.Android.Material.BottomNavigation
{
    public class BottomNavigationView : FrameLayout
    {
        readonly MenuBuilder _menu;
        IOnItemSelectedListener _ouvinte;

        protected BottomNavigationView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public BottomNavigationView(Context context) : this(context, null) { }
        public BottomNavigationView(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public BottomNavigationView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _menu = new MenuBuilder(context) { AoSelecionar = Selecionar };
            var menu = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "menu");
            if (!string.IsNullOrEmpty(menu) && menu.StartsWith("@")) InflateMenu(AtributosXml.IdDe(menu));
        }

        public event EventHandler<ItemSelectedEventArgs> ItemSelected;

        public IMenu Menu => _menu;
        public void InflateMenu(int resId)
        {
            new MenuInflater(Context).Inflate(resId, _menu);
            if (_menu.Size() > 0) SelectedItemId = _menu.GetItem(0).ItemId;
        }

        /// <summary>
        /// Setting this only stores the id; the material view instead selects that menu item, which
        /// calls the listener.
        /// </summary>
        public int SelectedItemId { get; set; } = NoId;
        public void SetOnItemSelectedListener(IOnItemSelectedListener listener) => _ouvinte = listener;

        bool Selecionar(IMenuItem item)
        {
            bool aceito = true;
            if (_ouvinte != null) aceito = _ouvinte.OnNavigationItemSelected(item);
            if (ItemSelected != null)
            {
                var args = new ItemSelectedEventArgs(true, item);
                ItemSelected(this, args);
                aceito = args.Handled;
            }
            if (aceito) SelectedItemId = item.ItemId;
            return aceito;
        }

        public interface IOnItemSelectedListener : IJavaObject
        {
            bool OnNavigationItemSelected(IMenuItem item);
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(bool handled, IMenuItem item) { Handled = handled; Item = item; }
            public bool Handled { get; set; }
            public IMenuItem Item { get; }
        }
    }
}
