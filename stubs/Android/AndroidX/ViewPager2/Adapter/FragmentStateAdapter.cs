// Stand-in for AndroidX.ViewPager2.Adapter.FragmentStateAdapter (androidx.viewpager2): a ViewPager2 adapter whose pages
// are fragments (CreateFragment), each added to its fragment manager with its view placed in its page's container.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;

namespace AndroidX.ViewPager2.Adapter
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;

    public abstract class FragmentStateAdapter : AndroidX.RecyclerView.Widget.RecyclerView.Adapter
    {
        readonly FragmentManager gerenciador;
        readonly Dictionary<long, Fragment> fragmentos = new Dictionary<long, Fragment>();

        protected FragmentStateAdapter(FragmentActivity fragmentActivity) : this(fragmentActivity.SupportFragmentManager, fragmentActivity.Lifecycle) { }
        protected FragmentStateAdapter(Fragment fragment) : this(fragment.ChildFragmentManager, fragment.Lifecycle) { }

        /// <summary>
        /// The lifecycle argument is ignored in this stub, while the real FragmentStateAdapter
        /// observes it to manage the states of its fragments.
        /// </summary>
        protected FragmentStateAdapter(FragmentManager fragmentManager, AndroidX.Lifecycle.Lifecycle lifecycle)
        {
            gerenciador = fragmentManager;
            HasStableIds = true;
        }

        protected FragmentStateAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment CreateFragment(int position);

        public override long GetItemId(int position) => position;
        public virtual bool ContainsItem(long itemId) => itemId >= 0 && itemId < ItemCount;

        public override AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType) => FragmentViewHolder.Create(parent);

        public override void OnBindViewHolder(AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder holder, int position)
        {
            var container = (FrameLayout)holder.ItemView;
            long id = GetItemId(position);
            if (!fragmentos.TryGetValue(id, out var fragmento))
            {
                fragmento = CreateFragment(position);
                fragmentos[id] = fragmento;
            }
            if (fragmento.View != null && fragmento.View.Parent != container)
            {
                (fragmento.View.Parent as ViewGroup)?.RemoveView(fragmento.View);
                container.RemoveAllViews();
                container.AddView(fragmento.View);
            }
            fragmento.Container = container;
            if (!gerenciador.Tem(fragmento)) gerenciador.BeginTransaction().Add(fragmento, "f" + id).CommitNowAllowingStateLoss();
            RemoverSobras();
        }

        // Fragments whose item is gone from the adapter are removed.
        void RemoverSobras()
        {
            // A fragment leaves only when its item id is no longer in the adapter, and its state
            // is not saved; the real adapter also removes fragments of pages scrolled out of view
            // and keeps their saved state for later.
            foreach (var par in fragmentos.Where(p => !ContainsItem(p.Key)).ToList())
            {
                fragmentos.Remove(par.Key);
                if (gerenciador.Tem(par.Value)) gerenciador.BeginTransaction().Remove(par.Value).CommitNowAllowingStateLoss();
            }
        }

        internal void Prender(Widget.ViewPager2 pager) { }
        internal void Soltar(Widget.ViewPager2 pager)
        {
            foreach (var f in fragmentos.Values.Where(gerenciador.Tem).ToList()) gerenciador.BeginTransaction().Remove(f).CommitNowAllowingStateLoss();
            fragmentos.Clear();
        }
    }

    public sealed class FragmentViewHolder : AndroidX.RecyclerView.Widget.RecyclerView.ViewHolder
    {
        FragmentViewHolder(FrameLayout container) : base(container) { }

        public FrameLayout Container => (FrameLayout)ItemView;

        public static FragmentViewHolder Create(ViewGroup parent)
        {
            var container = new FrameLayout(parent.Context)
            {
                Id = AndroidX.Core.View.ViewCompat.GenerateViewId(),
                LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent)
            };
            return new FragmentViewHolder(container);
        }
    }
}
