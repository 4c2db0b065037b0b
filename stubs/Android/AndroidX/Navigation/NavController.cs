// Stand-in for AndroidX.Navigation.NavController (androidx.navigation): holds the graph and the back stack of
// destinations; setting the graph shows its start destination, Navigate shows a destination (or follows an action),
// PopBackStack / NavigateUp go back. Fragment destinations are shown by the NavHostFragment.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace AndroidX.Navigation
{
    public class NavController : Java.Lang.Object
    {
        readonly Context contexto;
        readonly List<(NavDestination Destino, Bundle Argumentos)> pilha = new List<(NavDestination, Bundle)>();
        readonly List<IOnDestinationChangedListener> ouvintes = new List<IOnDestinationChangedListener>();
        NavGraph grafo;

        public NavController(Context context) { contexto = context; }

        /// <summary>Shows a fragment destination (true = on top of the current one) and goes back a number of entries.</summary>
        internal Action<NavDestination, Bundle, bool> MostrarFragmento { get; set; }
        internal Action<int> VoltarFragmentos { get; set; }

        public Context Context => contexto;
        public NavInflater NavInflater => new NavInflater(contexto);
        public NavDestination CurrentDestination => pilha.Count == 0 ? null : pilha[pilha.Count - 1].Destino;
        public NavDestination PreviousDestination => pilha.Count < 2 ? null : pilha[pilha.Count - 2].Destino;
        public int BackStackSize => pilha.Count;

        public NavGraph Graph
        {
            get => grafo ?? throw new Java.Lang.IllegalStateException("You must call setGraph() before calling getGraph()");
            set => SetGraph(value, null);
        }

        public void SetGraph(int graphResId) => SetGraph(NavInflater.Inflate(graphResId), null);
        public void SetGraph(int graphResId, Bundle startDestinationArgs) => SetGraph(NavInflater.Inflate(graphResId), startDestinationArgs);

        /// <summary>A new graph empties the back stack and shows its start destination.</summary>
        public void SetGraph(NavGraph graph, Bundle startDestinationArgs)
        {
            if (pilha.Count > 0) VoltarFragmentos?.Invoke(pilha.Count - 1);
            pilha.Clear();
            grafo = graph;
            var inicio = graph.Inicio() ?? throw new Java.Lang.IllegalArgumentException("navigation destination " + graph.StartDestination + " is not a direct child of this NavGraph");
            Mostrar(inicio, startDestinationArgs, false);
        }

        public void Navigate(int resId) => Navigate(resId, null, null);
        public void Navigate(int resId, Bundle args) => Navigate(resId, args, null);

        public void Navigate(int resId, Bundle args, NavOptions navOptions)
        {
            var atual = CurrentDestination ?? (NavDestination)grafo;
            var acao = atual?.GetAction(resId);
            int destinoId = acao?.DestinationId ?? resId;
            var opcoes = navOptions ?? acao?.NavOptions;
            var argumentos = new Bundle();
            if (acao?.DefaultArguments != null) argumentos.PutAll(acao.DefaultArguments);
            if (args != null) argumentos.PutAll(args);

            if (destinoId == 0)
            {
                if (opcoes != null && opcoes.PopUpToId != 0) PopBackStack(opcoes.PopUpToId, opcoes.IsPopUpToInclusive);
                return;
            }
            var destino = grafo?.FindNode(destinoId) ?? throw new Java.Lang.IllegalArgumentException("Navigation action/destination " + resId + " cannot be found from the current destination " + atual);
            if (destino is NavGraph aninhado) destino = aninhado.Inicio();
            if (opcoes != null && opcoes.PopUpToId != 0) PopBackStack(opcoes.PopUpToId, opcoes.IsPopUpToInclusive);
            // With single top and the same destination on top, this returns without touching
            // anything; the library instead gives the top entry the new arguments and tells the
            // destination-changed listeners.
            if (opcoes != null && opcoes.ShouldLaunchSingleTop && CurrentDestination?.Id == destino.Id) return;
            Mostrar(destino, argumentos, pilha.Count > 0);
        }

        void Mostrar(NavDestination destino, Bundle args, bool empilhar)
        {
            var argumentos = new Bundle(destino.ArgumentosPadrao);
            if (args != null) argumentos.PutAll(args);
            if (destino.NavigatorName == "activity")
            {
                var tipo = AndroidX.Fragment.App.Tipos.Achar(destino.ClassName) ?? throw new Java.Lang.IllegalArgumentException("Activity " + destino.ClassName + " not found");
                var intent = new Intent(contexto, tipo);
                intent.PutExtras(argumentos);
                contexto.StartActivity(intent);
                return;
            }
            // Every destination that is not an activity, dialogs included, is pushed here and
            // handed to the host, which replaces the current fragment; the library shows a dialog
            // destination as a DialogFragment over the current one.
            pilha.Add((destino, argumentos));
            MostrarFragmento?.Invoke(destino, argumentos, empilhar);
            foreach (var o in ouvintes.ToList()) o.OnDestinationChanged(this, destino, argumentos);
        }

        public bool PopBackStack()
        {
            if (pilha.Count < 2) return false;
            return Voltar(1);
        }

        public bool PopBackStack(int destinationId, bool inclusive)
        {
            int indice = pilha.FindLastIndex(e => e.Destino.Id == destinationId);
            if (indice < 0) return false;
            int quantos = pilha.Count - indice - (inclusive ? 0 : 1);
            if (quantos <= 0 || quantos >= pilha.Count) return false;
            return Voltar(quantos);
        }

        bool Voltar(int quantos)
        {
            pilha.RemoveRange(pilha.Count - quantos, quantos);
            VoltarFragmentos?.Invoke(quantos);
            var (destino, argumentos) = pilha[pilha.Count - 1];
            foreach (var o in ouvintes.ToList()) o.OnDestinationChanged(this, destino, argumentos);
            return true;
        }

        public bool NavigateUp() => PopBackStack();

        /// <summary>The back stack went back in the fragment manager (back press): the entries above it are dropped.</summary>
        internal void AcompanharVolta(int entradasNoGerenciador)
        {
            if (pilha.Count - 1 <= entradasNoGerenciador) return;
            pilha.RemoveRange(entradasNoGerenciador + 1, pilha.Count - 1 - entradasNoGerenciador);
            var (destino, argumentos) = pilha[pilha.Count - 1];
            foreach (var o in ouvintes.ToList()) o.OnDestinationChanged(this, destino, argumentos);
        }

        public void AddOnDestinationChangedListener(IOnDestinationChangedListener listener)
        {
            ouvintes.Add(listener);
            if (CurrentDestination != null) listener.OnDestinationChanged(this, CurrentDestination, pilha[pilha.Count - 1].Argumentos);
        }

        public void RemoveOnDestinationChangedListener(IOnDestinationChangedListener listener) => ouvintes.Remove(listener);

        public interface IOnDestinationChangedListener : IJavaObject
        {
            void OnDestinationChanged(NavController controller, NavDestination destination, Bundle arguments);
        }
    }
}
