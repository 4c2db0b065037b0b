/*
 * Provides a ViewPager2 with two pages, each a PedidosListaFragment. ItemCount is fixed at
 * NumeroDeAbas. On each CreateFragment call the adapter builds a new fragment that carries the
 * order-edit launcher, and stores it at its position in _fragments. BuscarFragments fills that
 * list lazily with two launcher-less instances so that positions 0 and 1 exist before they are
 * assigned.
 */
using System.Collections.Generic;
using Android.Content;
using AndroidX.Activity.Result;
using AndroidX.Fragment.App;
using AndroidX.ViewPager2.Adapter;
using Core.Infraestrutura;
using Core.Pedidos;

namespace App.Droid.Pedidos.ListagemPedidos.Fragments
{
    public class CustomViewPagerAdapter : FragmentStateAdapter
    {
        /// <summary>
        /// Must equal the number of entries BuscarFragments creates, because CreateFragment writes
        /// by index into that list.
        /// </summary>
        private const int NumeroDeAbas = 2;

        private List<PedidosListaFragment> _fragments = new List<PedidosListaFragment>();
        private readonly ActivityResultLauncher _activityResultLauncherEdicaoPedido;

        public CustomViewPagerAdapter(Fragment currentFragment, ActivityResultLauncher activityResultLauncherEdicaoPedido) : base(currentFragment)
        {
            _activityResultLauncherEdicaoPedido = activityResultLauncherEdicaoPedido;
        }

        private List<PedidosListaFragment> BuscarFragments()
        {
            // The list holds one fragment per position; CreateFragment replaces the entry for a
            // position with a new instance on each call.
            if (_fragments.None())
            {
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
            var fragment = PedidosListaFragment.NovaInstancia(_activityResultLauncherEdicaoPedido);
            // Setting a List index outside 0..1 throws ArgumentOutOfRangeException; ItemCount
            // keeps ViewPager2 asking only for those positions.
            BuscarFragments()[position] = fragment;
            return fragment;
        }
    }
}
