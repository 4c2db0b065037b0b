// Stand-in for Google.Android.Material.Tabs.TabLayout (material): keeps its tabs (each shown as a TabView child the
// device can tap), the selected one, and raises TabSelected / TabUnselected / TabReselected; linked to a ViewPager it
// takes the pages' titles and follows the current page.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace Google.Android.Material.Tabs
{
    public class TabLayout : HorizontalScrollView
    {
        public const int ModeScrollable = 0;
        public const int ModeFixed = 1;
        public const int ModeAuto = 2;
        public const int GravityFill = 0;
        public const int GravityCenter = 1;
        public const int GravityStart = 2;

        readonly List<Tab> _abas = new List<Tab>();
        readonly List<IOnTabSelectedListener> _ouvintes = new List<IOnTabSelectedListener>();
        readonly LinearLayout _faixa;
        Tab _selecionada;
        AndroidX.ViewPager.Widget.ViewPager _pager;
        OuvinteDoPager _ouvinteDoPager;

        protected TabLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public TabLayout(Context context) : this(context, null) { }
        public TabLayout(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }
        public TabLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            _faixa = new LinearLayout(context) { Orientation = global::Android.Widget.Orientation.Horizontal };
            AddView(_faixa, new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.MatchParent));
        }

        public event EventHandler<TabSelectedEventArgs> TabSelected;
        public event EventHandler<TabUnselectedEventArgs> TabUnselected;
        public event EventHandler<TabReselectedEventArgs> TabReselected;

        // <TabItem> children of the XML become tabs.
        public override void AddView(View child, int index, ViewGroup.LayoutParams @params)
        {
            // Any other child is passed on to the scroll view here, whereas the library throws an
            // IllegalArgumentException for a child that is not a TabItem.
            if (child is TabItem item)
            {
                var aba = NewTab();
                if (item.Text != null) aba.SetText(item.Text);
                if (item.Icon != null) aba.SetIcon(item.Icon);
                AddTab(aba);
                return;
            }
            base.AddView(child, index, @params);
        }

        public int TabCount => _abas.Count;
        public int SelectedTabPosition => _selecionada?.Position ?? -1;
        public int TabMode { get; set; } = ModeFixed;
        public int TabGravity { get; set; } = GravityFill;
        public ColorStateList TabTextColors { get; set; }
        /// <summary>
        /// These three setters do nothing here, while the library restyles the tab text and the
        /// selection indicator.
        /// </summary>
        public void SetTabTextColors(int normalColor, int selectedColor) { }
        public void SetSelectedTabIndicatorColor(int color) { }
        public void SetSelectedTabIndicator(Drawable tabSelectedIndicator) { }
        public bool TabIndicatorFullWidth { get; set; }

        public Tab NewTab()
        {
            var aba = new Tab { Parent = this };
            aba.View = new TabView(Context, aba);
            return aba;
        }

        public Tab GetTabAt(int index) => index < 0 || index >= _abas.Count ? null : _abas[index];

        public void AddTab(Tab tab) => AddTab(tab, _abas.Count, _abas.Count == 0);
        public void AddTab(Tab tab, bool setSelected) => AddTab(tab, _abas.Count, setSelected);
        public void AddTab(Tab tab, int position) => AddTab(tab, position, _abas.Count == 0);
        public void AddTab(Tab tab, int position, bool setSelected)
        {
            if (tab.Parent != this) throw new IllegalArgumentException("Tab belongs to a different TabLayout.");
            _abas.Insert(position, tab);
            Renumerar();
            _faixa.AddView(tab.View, position);
            if (setSelected) tab.Select();
        }

        public void RemoveTab(Tab tab) => RemoveTabAt(tab.Position);
        /// <summary>
        /// A removed tab keeps its Parent, View, text and icon here, so it can still be selected;
        /// the library resets it and clears its parent.
        /// </summary>
        public void RemoveTabAt(int position)
        {
            var aba = _abas[position];
            int selecionada = SelectedTabPosition;
            _abas.RemoveAt(position);
            _faixa.RemoveView(aba.View);
            aba.Position = Tab.InvalidPosition;
            Renumerar();
            if (selecionada == position) SelectTab(_abas.Count == 0 ? null : _abas[System.Math.Max(0, position - 1)]);
        }

        /// <summary>
        /// Tabs removed here keep their Parent and View too, and no unselect callback is raised for
        /// the cleared selection.
        /// </summary>
        public void RemoveAllTabs()
        {
            _faixa.RemoveAllViews();
            foreach (var a in _abas) a.Position = Tab.InvalidPosition;
            _abas.Clear();
            _selecionada = null;
        }

        void Renumerar()
        {
            for (int i = 0; i < _abas.Count; i++) _abas[i].Position = i;
        }

        public void SelectTab(Tab tab) => SelectTab(tab, true);
        /// <summary>
        /// updateIndicator is ignored, since no indicator is drawn or scrolled here.
        /// </summary>
        public void SelectTab(Tab tab, bool updateIndicator)
        {
            var atual = _selecionada;
            if (atual == tab)
            {
                if (atual != null)
                {
                    foreach (var o in _ouvintes.ToArray()) o.OnTabReselected(tab);
                    TabReselected?.Invoke(this, new TabReselectedEventArgs(tab));
                }
                return;
            }
            if (atual != null)
            {
                atual.View.Selected = false;
                foreach (var o in _ouvintes.ToArray()) o.OnTabUnselected(atual);
                TabUnselected?.Invoke(this, new TabUnselectedEventArgs(atual));
            }
            _selecionada = tab;
            if (tab != null)
            {
                tab.View.Selected = true;
                foreach (var o in _ouvintes.ToArray()) o.OnTabSelected(tab);
                TabSelected?.Invoke(this, new TabSelectedEventArgs(tab));
            }
        }

        public void AddOnTabSelectedListener(IOnTabSelectedListener listener)
        {
            if (!_ouvintes.Contains(listener)) _ouvintes.Add(listener);
        }
        public void RemoveOnTabSelectedListener(IOnTabSelectedListener listener) => _ouvintes.Remove(listener);
        public void ClearOnTabSelectedListeners() => _ouvintes.Clear();

        // ViewPager: a tab for each page (titled by the adapter); selecting a tab shows its page and the other way round.
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager) => SetupWithViewPager(viewPager, true);
        /// <summary>
        /// autoRefresh is ignored: tabs are built once, while the library with autoRefresh true
        /// also watches the adapter and rebuilds the tabs when its data changes.
        /// </summary>
        public void SetupWithViewPager(AndroidX.ViewPager.Widget.ViewPager viewPager, bool autoRefresh)
        {
            if (_pager != null && _ouvinteDoPager != null)
            {
                _pager.RemoveOnPageChangeListener(_ouvinteDoPager);
                RemoveOnTabSelectedListener(_ouvinteDoPager);
            }
            _pager = viewPager;
            if (viewPager == null) { RemoveAllTabs(); return; }
            _ouvinteDoPager = new OuvinteDoPager(this);
            viewPager.AddOnPageChangeListener(_ouvinteDoPager);
            AddOnTabSelectedListener(_ouvinteDoPager);
            PreencherDoPager();
        }

        void PreencherDoPager()
        {
            RemoveAllTabs();
            var adaptador = _pager.Adapter;
            if (adaptador == null) return;
            int n = adaptador.Count;
            for (int i = 0; i < n; i++)
                AddTab(NewTab().SetText(adaptador.GetPageTitleFormatted(i)), false);
            if (n > 0) SelectTab(GetTabAt(System.Math.Min(_pager.CurrentItem, n - 1)));
        }

        sealed class OuvinteDoPager : Java.Lang.Object, AndroidX.ViewPager.Widget.ViewPager.IOnPageChangeListener, IOnTabSelectedListener
        {
            readonly TabLayout _abas;
            public OuvinteDoPager(TabLayout abas) { _abas = abas; }
            public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public void OnPageScrollStateChanged(int state) { }
            public void OnPageSelected(int position)
            {
                if (position != _abas.SelectedTabPosition && position < _abas.TabCount) _abas.SelectTab(_abas.GetTabAt(position));
            }
            public void OnTabSelected(Tab tab) { if (_abas._pager.CurrentItem != tab.Position) _abas._pager.CurrentItem = tab.Position; }
            public void OnTabUnselected(Tab tab) { }
            public void OnTabReselected(Tab tab) { }
        }

        public class Tab : Java.Lang.Object
        {
            public const int InvalidPosition = -1;

            public TabLayout Parent { get; internal set; }
            public TabView View { get; internal set; }
            public int Position { get; internal set; } = InvalidPosition;
            public Java.Lang.Object Tag { get; set; }
            public int Id { get; set; } = global::Android.Views.View.NoId;
            public ICharSequence TextFormatted { get; private set; }
            public string Text => TextFormatted?.ToString();
            public Drawable Icon { get; private set; }
            public global::Android.Views.View CustomView { get; private set; }
            public ICharSequence ContentDescriptionFormatted { get; private set; }
            public bool IsSelected => Parent != null && Parent.SelectedTabPosition == Position && Position != InvalidPosition;

            public Tab SetText(string text) => SetText(text == null ? null : new Java.Lang.String(text));
            public Tab SetText(int resId) => SetText(global::Android.Host.Recursos.Texto(resId));
            public Tab SetText(ICharSequence text)
            {
                TextFormatted = text;
                View?.Atualizar();
                return this;
            }
            /// <summary>
            /// The icon is only stored; TabView never shows it, unlike the library, which draws it
            /// in the tab.
            /// </summary>
            public Tab SetIcon(Drawable icon) { Icon = icon; return this; }
            public Tab SetIcon(int resId) { Icon = resId == 0 ? null : Drawable.DoRecurso(Parent?.Context, resId); return this; }
            public Tab SetCustomView(global::Android.Views.View view)
            {
                CustomView = view;
                View?.Atualizar();
                return this;
            }
            public Tab SetCustomView(int layoutResId) => SetCustomView(LayoutInflater.From(View.Context).Inflate(layoutResId, View, false));
            public Tab SetContentDescription(string contentDesc) { ContentDescriptionFormatted = new Java.Lang.String(contentDesc ?? ""); return this; }
            public Tab SetTag(Java.Lang.Object tag) { Tag = tag; return this; }
            public Tab SetId(int id) { Id = id; return this; }

            public void Select()
            {
                if (Parent == null) throw new IllegalArgumentException("Tab not attached to a TabLayout");
                Parent.SelectTab(this);
            }
        }

        /// <summary>The view of a tab: its custom view, or a TextView with its text; a tap selects the tab.</summary>
        public sealed class TabView : LinearLayout
        {
            readonly TextView _texto;

            internal TabView(Context context, Tab tab) : base(context)
            {
                Tab = tab;
                Clickable = true;
                _texto = new TextView(context);
                AddView(_texto);
            }

            public Tab Tab { get; }

            /// <summary>
            /// Once a custom view has replaced the children, setting it back to null does not bring
            /// back the TextView here; the library shows its default text layout again.
            /// </summary>
            internal void Atualizar()
            {
                if (Tab.CustomView != null && Tab.CustomView.Parent != this)
                {
                    RemoveAllViews();
                    (Tab.CustomView.Parent as ViewGroup)?.RemoveView(Tab.CustomView);
                    AddView(Tab.CustomView);
                }
                _texto.TextFormatted = Tab.TextFormatted;
            }

            public override bool PerformClick()
            {
                bool tratado = base.PerformClick();
                if (Tab.Parent != null) { Tab.Select(); tratado = true; }
                return tratado;
            }
        }

        public interface IOnTabSelectedListener : IJavaObject
        {
            void OnTabSelected(Tab tab);
            void OnTabUnselected(Tab tab);
            void OnTabReselected(Tab tab);
        }

        public class TabSelectedEventArgs : EventArgs
        {
            public TabSelectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public class TabUnselectedEventArgs : EventArgs
        {
            public TabUnselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }

        public class TabReselectedEventArgs : EventArgs
        {
            public TabReselectedEventArgs(Tab tab) { Tab = tab; }
            public Tab Tab { get; }
        }
    }

    /// <summary>Stand-in for TabItem: a &lt;TabItem&gt; of a layout, turned into a tab by its TabLayout.</summary>
    public class TabItem : View
    {
        public TabItem(Context context) : base(context) { }
        /// <summary>
        /// Only android:text and android:icon are read; android:layout, which the library turns
        /// into the tab's custom view, and the content description are ignored.
        /// </summary>
        public TabItem(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var texto = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "text");
            if (texto != null) Text = new Java.Lang.String(global::Android.Host.Recursos.Resolver(texto));
            var icone = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "icon");
            if (!string.IsNullOrEmpty(icone) && icone.StartsWith("@")) Icon = Drawable.DoRecurso(context, AtributosXml.IdDe(icone));
        }

        public ICharSequence Text { get; }
        public Drawable Icon { get; }
    }
}
