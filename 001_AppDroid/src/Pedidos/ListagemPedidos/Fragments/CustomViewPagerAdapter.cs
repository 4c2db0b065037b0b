using System.Collections.Generic;
using Android.Content;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using Core.Infraestrutura;
using Core.Pedidos;

namespace App.Droid.Pedidos.ListagemPedidos.Fragments
{
    public class CustomViewPagerAdapter : FragmentStateAdapter
    {
        private const int NumeroDeAbas = 2;

        private List<PedidosListaFragment> _fragments = new List<PedidosListaFragment>();

        public CustomViewPagerAdapter(Fragment currentFragment) : base(currentFragment)
        {
        }

        private List<PedidosListaFragment> BuscarFragments()
        {
            // Fragments are created once and reused, so CreateFragment returns the same instance
            // for a position on later calls.
            if (_fragments.None())
            {
                // The number of instances here must match NumeroDeAbas, or CreateFragment will
                // index past the list.
                _fragments = new List<PedidosListaFragment>
                {
                    PedidosListaFragment.NovaInstancia(),
                    PedidosListaFragment.NovaInstancia(),
                };
            }
            return _fragments;
        }

        public override int ItemCount => NumeroDeAbas;

        public override Fragment CreateFragment(int position)
        {
            return BuscarFragments()[position];
        }
    }
}
