// Stand-in for AndroidX.Navigation.Fragment.NavHostFragment (androidx.navigation): a fragment whose NavController shows
// each fragment destination in the host's own view, through its child fragment manager and back stack.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

namespace AndroidX.Navigation.Fragment
{
    using Fragment = global::AndroidX.Fragment.App.Fragment;

    public class NavHostFragment : Fragment
    {
        const string ChaveDoGrafo = "android-support-nav:fragment:graphId";

        NavController controlador;
        AndroidX.Fragment.App.FragmentTransaction raizPendente;
        int idDaVista;

        public NavHostFragment() { }
        protected NavHostFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public NavController NavController => controlador ?? throw new Java.Lang.IllegalStateException("NavController is not available before onCreate()");

        internal int GrafoDoLayout { get; set; }

        public static NavHostFragment Create(int graphResId) => Create(graphResId, null);

        /// <summary>
        /// startDestinationArgs is ignored, so the start destination gets only its XML defaults;
        /// the library passes them on to it.
        /// </summary>
        public static NavHostFragment Create(int graphResId, Bundle startDestinationArgs)
        {
            var argumentos = new Bundle();
            if (graphResId != 0) argumentos.PutInt(ChaveDoGrafo, graphResId);
            return new NavHostFragment { Arguments = argumentos };
        }

        /// <summary>
        /// Only the parent chain is searched; the library also checks each level's primary
        /// navigation fragment and the fragment's view hierarchy.
        /// </summary>
        public static NavController FindNavController(Fragment fragment)
        {
            for (var f = fragment; f != null; f = f.ParentFragment)
                if (f is NavHostFragment host) return host.NavController;
            throw new Java.Lang.IllegalStateException("Fragment " + fragment + " does not have a NavController set");
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            controlador = new NavController(RequireContext());
            controlador.MostrarFragmento = Mostrar;
            controlador.VoltarFragmentos = quantos => { for (int i = 0; i < quantos; i++) ChildFragmentManager.PopBackStackImmediate(); };
            ChildFragmentManager.BackStackChanged += (s, e) => controlador.AcompanharVolta(ChildFragmentManager.BackStackEntryCount);
            // Nothing is restored from savedInstanceState; the library restores the saved back
            // stack instead of setting the graph anew.
            int grafo = Arguments?.GetInt(ChaveDoGrafo, 0) ?? 0;
            if (grafo == 0) grafo = GrafoDoLayout;
            if (grafo != 0) controlador.SetGraph(grafo);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var vista = new AndroidX.Fragment.App.FragmentContainerView(inflater.Context);
            vista.Id = ContainerDaNavegacao;
            return vista;
        }

        int ContainerDaNavegacao => idDaVista != 0 ? idDaVista : idDaVista = Id != 0 && Id != View.NoId ? Id : View.GenerateViewId();

        // FragmentNavigator: the destination's fragment replaces the current one in the host's view.
        void Mostrar(NavDestination destino, Bundle argumentos, bool empilhar)
        {
            var fragmento = Fragment.Instantiate(RequireContext(), destino.ClassName, argumentos);
            var transacao = ChildFragmentManager.BeginTransaction()
                .SetReorderingAllowed(true)
                .Replace(ContainerDaNavegacao, fragmento)
                .SetPrimaryNavigationFragment(fragmento);
            if (empilhar) transacao.AddToBackStack(destino.Id.ToString());
            else
            {
                // A new graph's start replaces a start destination that was not shown yet.
                if (raizPendente != null) ChildFragmentManager.CancelarPendente(raizPendente);
                raizPendente = transacao;
            }
            transacao.Commit();
        }
    }
}
