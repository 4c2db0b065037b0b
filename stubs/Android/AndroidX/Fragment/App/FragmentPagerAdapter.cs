// Stand-in for AndroidX.Fragment.App.FragmentPagerAdapter (androidx.fragment): a PagerAdapter whose pages are fragments,
// added to the pager under the tag "android:switcher:<pager id>:<item id>" (found again there after recreation).
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.ViewPager.Widget;

namespace AndroidX.Fragment.App
{
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        public const int BehaviorSetUserVisibleHint = 0;
        public const int BehaviorResumeOnlyCurrentFragment = 1;

        readonly FragmentManager gerenciador;
        FragmentTransaction transacao;
        Fragment primario;

        protected FragmentPagerAdapter(FragmentManager fm) : this(fm, BehaviorSetUserVisibleHint) { }
        /// <summary>
        /// The behavior argument is ignored. This stub never calls SetUserVisibleHint and never
        /// holds non-current pages at the started state, both of which the library does depending
        /// on the behavior.
        /// </summary>
        protected FragmentPagerAdapter(FragmentManager fm, int behavior) { gerenciador = fm; }
        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public abstract Fragment GetItem(int position);
        public virtual long GetItemId(int position) => position;

        public override void StartUpdate(ViewGroup container)
        {
            if (container.Id == View.NoId) throw new Java.Lang.IllegalStateException("ViewPager with adapter " + this + " requires a view id");
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            transacao ??= gerenciador.BeginTransaction();
            long id = GetItemId(position);
            string nome = "android:switcher:" + container.Id + ":" + id;
            var fragmento = gerenciador.FindFragmentByTag(nome);
            if (fragmento == null)
            {
                fragmento = GetItem(position);
                fragmento.Container = container;
                transacao.Add(container.Id, fragmento, nome);
            }
            if (fragmento != primario) fragmento.SetMenuVisibility(false);
            return fragmento;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            transacao ??= gerenciador.BeginTransaction();
            transacao.Detach((Fragment)@object);
            if (@object == primario) primario = null;
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            var fragmento = (Fragment)@object;
            if (fragmento == primario) return;
            primario?.SetMenuVisibility(false);
            fragmento?.SetMenuVisibility(true);
            primario = fragmento;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (transacao == null) return;
            var t = transacao;
            transacao = null;
            t.CommitNowAllowingStateLoss();
        }

        public override bool IsViewFromObject(View view, Java.Lang.Object @object) => ((Fragment)@object).View == view;
    }
}
