// Stand-in for AndroidX.ViewPager.Widget.ViewPager (androidx.viewpager): instantiates every page of its adapter as a
// child; CurrentItem picks the page shown (SetPrimaryItem) and page-change listeners hear the selection.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public class ViewPager : ViewGroup
    {
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly List<(Java.Lang.Object Objeto, int Posicao)> itens = new List<(Java.Lang.Object, int)>();
        readonly List<IOnPageChangeListener> ouvintes = new List<IOnPageChangeListener>();
        PagerAdapter adaptador;
        int atual;

        public ViewPager(Context context) : base(context) { }
        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewPager(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler<PageSelectedEventArgs> PageSelected;
        public event EventHandler<PageScrolledEventArgs> PageScrolled;
        public event EventHandler<PageScrollStateChangedEventArgs> PageScrollStateChanged;

        /// <summary>
        /// This value is only stored and never read here, so every page is made whatever the limit;
        /// the real ViewPager keeps this many pages on each side of the current one and raises
        /// values below 1 to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;
        public int PageMargin { get; set; }

        public PagerAdapter Adapter
        {
            get => adaptador;
            set
            {
                if (adaptador != null)
                {
                    adaptador.Mudou -= Repopular;
                    adaptador.StartUpdate(this);
                    foreach (var item in itens.ToList()) adaptador.DestroyItem(this, item.Posicao, item.Objeto);
                    adaptador.FinishUpdate(this);
                    itens.Clear();
                }
                adaptador = value;
                atual = 0;
                if (adaptador == null) return;
                adaptador.Mudou += Repopular;
                Popular();
            }
        }

        public int CurrentItem
        {
            get => atual;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (adaptador == null || adaptador.Count <= 0) return;
            item = Math.Max(0, Math.Min(item, adaptador.Count - 1));
            if (item == atual && itens.Count > 0) return;
            atual = item;
            Popular();
            // Nothing is animated whatever smoothScroll says: each listener hears the selection,
            // one scroll at offset zero and the idle state at once, where the real ViewPager
            // reports settling and the intermediate offsets during a smooth scroll.
            foreach (var o in ouvintes.ToList()) { o.OnPageSelected(item); o.OnPageScrolled(item, 0f, 0); o.OnPageScrollStateChanged(ScrollStateIdle); }
            PageSelected?.Invoke(this, new PageSelectedEventArgs(item));
            PageScrolled?.Invoke(this, new PageScrolledEventArgs(item, 0f, 0));
            PageScrollStateChanged?.Invoke(this, new PageScrollStateChangedEventArgs(ScrollStateIdle));
        }

        public void AddOnPageChangeListener(IOnPageChangeListener listener) { if (!ouvintes.Contains(listener)) ouvintes.Add(listener); }
        public void RemoveOnPageChangeListener(IOnPageChangeListener listener) => ouvintes.Remove(listener);
        public void ClearOnPageChangeListeners() => ouvintes.Clear();

        /// <summary>Every page gets its item, then the current one is made primary.</summary>
        void Popular()
        {
            if (adaptador == null) return;
            adaptador.StartUpdate(this);
            // Every position of the adapter gets its page here, not only those near the current
            // page as in the real ViewPager, so an adapter with many pages has all of them
            // instantiated at once.
            for (int pos = 0; pos < adaptador.Count; pos++)
                if (!itens.Any(i => i.Posicao == pos)) itens.Add((adaptador.InstantiateItem(this, pos), pos));
            itens.Sort((a, b) => a.Posicao.CompareTo(b.Posicao));
            var primario = itens.FirstOrDefault(i => i.Posicao == atual);
            if (primario.Objeto != null) adaptador.SetPrimaryItem(this, atual, primario.Objeto);
            adaptador.FinishUpdate(this);
        }

        // The adapter changed: pages whose position is none are dropped, moved ones renumbered, missing ones made.
        void Repopular()
        {
            adaptador.StartUpdate(this);
            for (int i = itens.Count - 1; i >= 0; i--)
            {
                var (objeto, posicao) = itens[i];
                int nova = adaptador.GetItemPosition(objeto);
                if (nova == PagerAdapter.PositionUnchanged) continue;
                if (nova == PagerAdapter.PositionNone || nova >= adaptador.Count)
                {
                    itens.RemoveAt(i);
                    adaptador.DestroyItem(this, posicao, objeto);
                }
                else itens[i] = (objeto, nova);
            }
            adaptador.FinishUpdate(this);
            if (atual >= adaptador.Count) atual = Math.Max(0, adaptador.Count - 1);
            Popular();
        }

        /// <summary>The view of the page at a position (the child the adapter says belongs to its item).</summary>
        public View ObterPagina(int position)
        {
            var item = itens.FirstOrDefault(i => i.Posicao == position);
            if (item.Objeto == null) return null;
            for (int i = 0; i < ChildCount; i++)
                if (adaptador.IsViewFromObject(GetChildAt(i), item.Objeto)) return GetChildAt(i);
            return null;
        }

        public interface IOnPageChangeListener : IJavaObject
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }

        public class SimpleOnPageChangeListener : Java.Lang.Object, IOnPageChangeListener
        {
            public virtual void OnPageScrollStateChanged(int state) { }
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
        }

        public class PageSelectedEventArgs : EventArgs
        {
            public PageSelectedEventArgs(int position) { Position = position; }
            public int Position { get; }
        }

        public class PageScrolledEventArgs : EventArgs
        {
            public PageScrolledEventArgs(int position, float positionOffset, int positionOffsetPixels)
            {
                Position = position; PositionOffset = positionOffset; PositionOffsetPixels = positionOffsetPixels;
            }
            public int Position { get; }
            public float PositionOffset { get; }
            public int PositionOffsetPixels { get; }
        }

        public class PageScrollStateChangedEventArgs : EventArgs
        {
            public PageScrollStateChangedEventArgs(int state) { State = state; }
            public int State { get; }
        }
    }
}
