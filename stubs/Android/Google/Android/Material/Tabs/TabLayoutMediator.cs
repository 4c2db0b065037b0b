// Stand-in for Google.Android.Material.Tabs.TabLayoutMediator (material): links a TabLayout to a ViewPager2 — a tab
// for each page (configured by the strategy), and the selected tab and current page follow each other.
using System;
using Android.Runtime;
using AndroidX.ViewPager2.Widget;

namespace Google.Android.Material.Tabs
{
    public class TabLayoutMediator : Java.Lang.Object
    {
        readonly TabLayout _abas;
        readonly ViewPager2 _pager;
        readonly ITabConfigurationStrategy _estrategia;
        readonly bool _rolagemSuave;
        Callback _callback;
        OuvinteDasAbas _ouvinte;

        public TabLayoutMediator(TabLayout tabLayout, ViewPager2 viewPager, ITabConfigurationStrategy tabConfigurationStrategy)
            : this(tabLayout, viewPager, true, true, tabConfigurationStrategy) { }
        public TabLayoutMediator(TabLayout tabLayout, ViewPager2 viewPager, bool autoRefresh, ITabConfigurationStrategy tabConfigurationStrategy)
            : this(tabLayout, viewPager, autoRefresh, true, tabConfigurationStrategy) { }
        /// <summary>
        /// autoRefresh is ignored: tabs are built once in Attach, whereas the library with
        /// autoRefresh true also rebuilds them whenever the ViewPager2 adapter reports a data
        /// change.
        /// </summary>
        public TabLayoutMediator(TabLayout tabLayout, ViewPager2 viewPager, bool autoRefresh, bool smoothScroll, ITabConfigurationStrategy tabConfigurationStrategy)
        {
            _abas = tabLayout;
            _pager = viewPager;
            _rolagemSuave = smoothScroll;
            _estrategia = tabConfigurationStrategy;
        }

        public bool IsAttached { get; private set; }

        public void Attach()
        {
            if (IsAttached) throw new Java.Lang.IllegalStateException("TabLayoutMediator is already attached");
            if (_pager.Adapter == null) throw new Java.Lang.IllegalStateException("TabLayoutMediator attached before ViewPager2 has an adapter");
            IsAttached = true;
            _callback = new Callback(_abas);
            _pager.RegisterOnPageChangeCallback(_callback);
            _ouvinte = new OuvinteDasAbas(_pager, _rolagemSuave);
            _abas.AddOnTabSelectedListener(_ouvinte);
            PopularAbas();
        }

        public void Detach()
        {
            if (!IsAttached) return;
            _pager.UnregisterOnPageChangeCallback(_callback);
            _abas.RemoveOnTabSelectedListener(_ouvinte);
            IsAttached = false;
        }

        void PopularAbas()
        {
            _abas.RemoveAllTabs();
            int n = _pager.Adapter.ItemCount;
            for (int i = 0; i < n; i++)
            {
                var aba = _abas.NewTab();
                _estrategia.OnConfigureTab(aba, i);
                _abas.AddTab(aba, false);
            }
            if (n > 0)
            {
                int atual = Math.Min(_pager.CurrentItem, n - 1);
                if (atual != _abas.SelectedTabPosition) _abas.SelectTab(_abas.GetTabAt(atual));
            }
        }

        sealed class Callback : ViewPager2.OnPageChangeCallback
        {
            readonly TabLayout _abas;
            public Callback(TabLayout abas) { _abas = abas; }
            public override void OnPageSelected(int position)
            {
                if (_abas.SelectedTabPosition != position && position < _abas.TabCount) _abas.SelectTab(_abas.GetTabAt(position));
            }
        }

        sealed class OuvinteDasAbas : Java.Lang.Object, TabLayout.IOnTabSelectedListener
        {
            readonly ViewPager2 _pager;
            readonly bool _suave;
            public OuvinteDasAbas(ViewPager2 pager, bool suave) { _pager = pager; _suave = suave; }
            public void OnTabSelected(TabLayout.Tab tab) => _pager.SetCurrentItem(tab.Position, _suave);
            public void OnTabUnselected(TabLayout.Tab tab) { }
            public void OnTabReselected(TabLayout.Tab tab) { }
        }

        public interface ITabConfigurationStrategy : IJavaObject
        {
            void OnConfigureTab(TabLayout.Tab tab, int position);
        }
    }
}
