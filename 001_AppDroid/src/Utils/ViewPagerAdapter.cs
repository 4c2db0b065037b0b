/*
 * Feeds a ViewPager from two parallel lists, fragments and their titles. AdicionarFragment fills
 * both lists in the same order, so one position indexes both. The adapter can also look up a
 * fragment that the FragmentManager restored after recreation.
 */
using AndroidX.Fragment.App;
using Java.Lang;
using System.Collections.Generic;
using static AndroidX.Fragment.App.FragmentManager;
using static Java.Lang.String;
using String = Java.Lang.String;

namespace App.Droid.Utils
{
    public class ViewPagerAdapter : FragmentPagerAdapter
    {
        private readonly List<Fragment> fragments = new List<Fragment>();
        private List<ICharSequence> titulos = new List<ICharSequence>();
        private readonly FragmentManager _manager;

        public ViewPagerAdapter(FragmentManager manager) : base(manager)
        {
            _manager = manager;
        }

        public override int Count => fragments.Count;

        public override Fragment GetItem(int position) => fragments[position];

        public override ICharSequence GetPageTitleFormatted(int position) => titulos[position];

        public void AdicionarFragment(Fragment fragment, String title)
        {
            fragments.Add(fragment);
            titulos.Add(title);
        }

        /// <summary>
        /// Builds the tag that FragmentPagerAdapter gives its fragments; viewPagerId 7 and posicao
        /// 1 give "android:switcher:7:1".
        /// </summary>
        public string ObterTagDoFragment(int viewPagerId, int posicao) => "android:switcher:" + viewPagerId + ":" + posicao;

        public Fragment ObterFragmentoRecriado(int viewPagerId, int posicao)
        {
            string tag = ObterTagDoFragment(viewPagerId, posicao);

            // Returns null when the manager holds no fragment with that tag.
            return _manager.FindFragmentByTag(tag);
        }
    }
}
