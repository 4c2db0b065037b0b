// Stand-in for AndroidX.Navigation.NavDestination / NavGraph / NavAction / NavInflater (androidx.navigation): the
// destinations of a navigation XML resource (fragments, activities, nested graphs) with their actions and start.
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.OS;
using Android.Views;

namespace AndroidX.Navigation
{
    public class NavDestination : Java.Lang.Object
    {
        readonly Dictionary<int, NavAction> acoes = new Dictionary<int, NavAction>();

        public NavDestination(string navigatorName) { NavigatorName = navigatorName; }

        public int Id { get; set; }
        public string NavigatorName { get; }
        public string Label { get; set; }
        /// <summary>The class shown: a fragment for "fragment", an activity for "activity".</summary>
        public string ClassName { get; set; }
        public NavGraph Parent { get; internal set; }
        internal Bundle ArgumentosPadrao { get; } = new Bundle();

        public NavAction GetAction(int id) => acoes.TryGetValue(id, out var a) ? a : Parent?.GetAction(id);
        public void PutAction(int actionId, NavAction action) => acoes[actionId] = action;

        public override string ToString() => GetType().Name + "(0x" + Id.ToString("x") + ")" + (Label != null ? " label=" + Label : "") + (ClassName != null ? " class=" + ClassName : "");
    }

    public class NavGraph : NavDestination
    {
        readonly List<NavDestination> nos = new List<NavDestination>();

        public NavGraph() : base("navigation") { }

        public int StartDestination { get; set; }
        public int StartDestinationId => StartDestination;
        public void SetStartDestination(int startDestId) => StartDestination = startDestId;

        public IList<NavDestination> Nodes => nos.ToList();

        public void AddDestination(NavDestination node)
        {
            // A destination with id 0 is accepted here, while the library throws
            // IllegalArgumentException for it.
            nos.RemoveAll(n => n.Id == node.Id && node.Id != 0);
            node.Parent = this;
            nos.Add(node);
        }

        /// <summary>
        /// The search goes down into nested graphs but never up to Parent; the library looks only
        /// at direct children and then asks the parent graph.
        /// </summary>
        public NavDestination FindNode(int resId)
        {
            if (resId == Id) return this;
            foreach (var n in nos)
            {
                if (n.Id == resId) return n;
                if (n is NavGraph g && g.FindNode(resId) is NavDestination achado) return achado;
            }
            return null;
        }

        /// <summary>The destination actually shown for the graph: its start, following nested graphs' starts.</summary>
        internal NavDestination Inicio()
        {
            var inicio = nos.FirstOrDefault(n => n.Id == StartDestination);
            return inicio is NavGraph g ? g.Inicio() : inicio;
        }
    }

    public sealed class NavAction : Java.Lang.Object
    {
        public NavAction(int destinationId) : this(destinationId, null, null) { }
        public NavAction(int destinationId, NavOptions navOptions, Bundle defaultArguments)
        {
            DestinationId = destinationId;
            NavOptions = navOptions;
            DefaultArguments = defaultArguments;
        }

        public int DestinationId { get; }
        public NavOptions NavOptions { get; set; }
        public Bundle DefaultArguments { get; set; }
    }

    public sealed class NavOptions : Java.Lang.Object
    {
        public NavOptions(int popUpTo, bool popUpToInclusive, bool launchSingleTop)
        {
            PopUpToId = popUpTo;
            IsPopUpToInclusive = popUpToInclusive;
            ShouldLaunchSingleTop = launchSingleTop;
        }

        public int PopUpToId { get; }
        public bool IsPopUpToInclusive { get; }
        public bool ShouldLaunchSingleTop { get; }
    }

    public sealed class NavInflater : Java.Lang.Object
    {
        readonly Context contexto;

        public NavInflater(Context context) { contexto = context; }

        /// <summary>Reads a navigation XML resource into its graph.</summary>
        public NavGraph Inflate(int graphResId)
        {
            var raiz = Android.Host.Recursos.Xml(graphResId) ?? throw new Java.Lang.IllegalArgumentException("Navigation resource " + graphResId + " not found");
            return (NavGraph)Ler(raiz);
        }

        static string Android_(XElement e, string nome) => (string)e.Attribute(XName.Get(nome, LayoutInflater.NamespaceAndroid));
        static string App(XElement e, string nome) => (string)e.Attribute(XName.Get(nome, LayoutInflater.NamespaceApp));
        static int Ref(string valor) => string.IsNullOrEmpty(valor) ? 0 : AtributosXml.IdDe(valor);

        NavDestination Ler(XElement e)
        {
            NavDestination destino;
            switch (e.Name.LocalName)
            {
                case "navigation":
                    var grafo = new NavGraph { StartDestination = Ref(App(e, "startDestination")) };
                    foreach (var filho in e.Elements())
                    {
                        if (filho.Name.LocalName == "include")
                        {
                            var incluido = Inflate(Ref(App(filho, "graph")));
                            grafo.AddDestination(incluido);
                        }
                        else if (filho.Name.LocalName is "fragment" or "dialog" or "activity" or "navigation")
                            grafo.AddDestination(Ler(filho));
                    }
                    destino = grafo;
                    break;
                default:
                    destino = new NavDestination(e.Name.LocalName) { ClassName = Android_(e, "name") };
                    break;
            }
            destino.Id = Ref(Android_(e, "id"));
            var rotulo = Android_(e, "label");
            if (rotulo != null) destino.Label = Android.Host.Recursos.Resolver(rotulo);
            foreach (var a in e.Elements().Where(x => x.Name.LocalName == "action"))
            {
                var opcoes = new NavOptions(Ref(App(a, "popUpTo")), App(a, "popUpToInclusive") == "true", App(a, "launchSingleTop") == "true");
                // Argument elements inside an action are not read, so DefaultArguments stays null;
                // the library fills it from them, and also reads the action's animation
                // attributes.
                destino.PutAction(Ref(Android_(a, "id")), new NavAction(Ref(App(a, "destination")), opcoes, null));
            }
            foreach (var arg in e.Elements().Where(x => x.Name.LocalName == "argument"))
            {
                var nome = Android_(arg, "name");
                var padrao = Android_(arg, "defaultValue");
                if (nome == null || padrao == null) continue;
                // Without argType the default is kept as a string; the library infers the type
                // from the value, so "5" becomes an integer and "true" a boolean. Reference, enum,
                // array and parcelable types are not handled here either.
                switch (App(arg, "argType"))
                {
                    case "integer": destino.ArgumentosPadrao.PutInt(nome, int.Parse(padrao)); break;
                    case "long": destino.ArgumentosPadrao.PutLong(nome, long.Parse(padrao.TrimEnd('L'))); break;
                    case "boolean": destino.ArgumentosPadrao.PutBoolean(nome, padrao == "true"); break;
                    case "float": destino.ArgumentosPadrao.PutFloat(nome, float.Parse(padrao, System.Globalization.CultureInfo.InvariantCulture)); break;
                    default: destino.ArgumentosPadrao.PutString(nome, padrao == "@null" ? null : Android.Host.Recursos.Resolver(padrao)); break;
                }
            }
            return destino;
        }
    }
}
