// Stand-in for AndroidX.ViewPager2.Widget.ViewPager2 (androidx.viewpager2): pages from a RecyclerView adapter, every page
// made and bound by an inner RecyclerView; CurrentItem picks the page shown and the callbacks hear each selection
// (the first one once the adapter has pages).
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.RecyclerView.Widget;

namespace AndroidX.ViewPager2.Widget
{
    public class ViewPager2 : ViewGroup
    {
        public const int OrientationHorizontal = 0;
        public const int OrientationVertical = 1;
        public const int OffscreenPageLimitDefault = -1;
        public const int ScrollStateIdle = 0;
        public const int ScrollStateDragging = 1;
        public const int ScrollStateSettling = 2;

        readonly AndroidX.RecyclerView.Widget.RecyclerView lista;
        readonly LinearLayoutManager gerenciador;
        readonly List<OnPageChangeCallback> callbacks = new List<OnPageChangeCallback>();
        readonly Observador observador;
        int atual;
        bool selecaoInicialPendente;

        public ViewPager2(Context context) : this(context, null) { }

        public ViewPager2(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            lista = new AndroidX.RecyclerView.Widget.RecyclerView(context);
            gerenciador = new LinearLayoutManager(context, LinearLayoutManager.Horizontal, false);
            lista.SetLayoutManager(gerenciador);
            observador = new Observador(this);
            AddView(lista, new LayoutParams(LayoutParams.MatchParent, LayoutParams.MatchParent));
        }

        public ViewPager2(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected ViewPager2(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Any value is stored, whereas the real ViewPager2 throws for a value below 1 other than
        /// OffscreenPageLimitDefault.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = OffscreenPageLimitDefault;
        public bool UserInputEnabled { get; set; } = true;
        public int ScrollState { get; private set; }

        public int Orientation
        {
            get => gerenciador.Orientation;
            set => gerenciador.Orientation = value;
        }

        public AndroidX.RecyclerView.Widget.RecyclerView.Adapter Adapter
        {
            get => lista.GetAdapter();
            set
            {
                lista.GetAdapter()?.UnregisterAdapterDataObserver(observador);
                (lista.GetAdapter() as global::AndroidX.ViewPager2.Adapter.FragmentStateAdapter)?.Soltar(this);
                atual = 0;
                (value as global::AndroidX.ViewPager2.Adapter.FragmentStateAdapter)?.Prender(this);
                lista.SetAdapter(value);
                value?.RegisterAdapterDataObserver(observador);
                AgendarSelecaoInicial();
            }
        }

        public int CurrentItem
        {
            get => atual;
            set => SetCurrentItem(value, true);
        }

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            var adaptador = Adapter;
            if (adaptador == null || adaptador.ItemCount <= 0) return;
            item = Math.Max(0, Math.Min(item, adaptador.ItemCount - 1));
            if (item == atual && !selecaoInicialPendente) return;
            selecaoInicialPendente = false;
            int anterior = atual;
            atual = item;
            lista.ScrollToPosition(item);
            // The page jumps at once with no animation: callbacks hear settling (on a smooth
            // change only), the selection, one scroll at offset zero and then idle, without the
            // intermediate offsets the real ViewPager2 reports while scrolling.
            if (smoothScroll && anterior != item) Estado(ScrollStateSettling);
            foreach (var c in callbacks.ToList()) c.OnPageSelected(item);
            foreach (var c in callbacks.ToList()) c.OnPageScrolled(item, 0f, 0);
            Estado(ScrollStateIdle);
        }

        void Estado(int estado)
        {
            if (ScrollState == estado) return;
            ScrollState = estado;
            foreach (var c in callbacks.ToList()) c.OnPageScrollStateChanged(estado);
        }

        void AgendarSelecaoInicial()
        {
            if (Adapter == null || Adapter.ItemCount == 0 || selecaoInicialPendente) return;
            selecaoInicialPendente = true;
            Android.Host.Dispositivo.Post(() =>
            {
                if (!selecaoInicialPendente || Adapter == null || Adapter.ItemCount == 0) return;
                selecaoInicialPendente = false;
                foreach (var c in callbacks.ToList()) c.OnPageSelected(atual);
                foreach (var c in callbacks.ToList()) c.OnPageScrolled(atual, 0f, 0);
            });
        }

        public void RegisterOnPageChangeCallback(OnPageChangeCallback callback) { if (!callbacks.Contains(callback)) callbacks.Add(callback); }
        public void UnregisterOnPageChangeCallback(OnPageChangeCallback callback) => callbacks.Remove(callback);

        /// <summary>The view of the page at a position.</summary>
        public View ObterPagina(int position) => lista.FindViewHolderForAdapterPosition(position)?.ItemView;

        public abstract class OnPageChangeCallback : Java.Lang.Object
        {
            public virtual void OnPageScrollStateChanged(int state) { }
            public virtual void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels) { }
            public virtual void OnPageSelected(int position) { }
        }

        sealed class Observador : AndroidX.RecyclerView.Widget.RecyclerView.AdapterDataObserver
        {
            readonly ViewPager2 pager;
            public Observador(ViewPager2 pager) { this.pager = pager; }

            void Ajustar()
            {
                int total = pager.Adapter?.ItemCount ?? 0;
                if (total == 0) { pager.atual = 0; return; }
                if (pager.atual >= total) pager.SetCurrentItem(total - 1, false);
                pager.AgendarSelecaoInicial();
            }

            public override void OnChanged() => Ajustar();
            public override void OnItemRangeInserted(int positionStart, int itemCount) => Ajustar();
            public override void OnItemRangeRemoved(int positionStart, int itemCount) => Ajustar();
        }
    }
}
