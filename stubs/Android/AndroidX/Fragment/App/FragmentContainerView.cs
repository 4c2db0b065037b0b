// Stand-in for AndroidX.Fragment.App.FragmentContainerView (androidx.fragment) and the layout hook for fragments: a
// <fragment android:name> in a layout becomes its fragment's view (created at once); a FragmentContainerView with
// android:name (or app:navGraph, for a NavHostFragment) gets its fragment added inside it.
using System;
using System.Runtime.CompilerServices;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.Fragment.App
{
    /// <summary>
    /// Unlike the library's FragmentContainerView, this one accepts any child view; the library
    /// throws IllegalStateException when a view that does not belong to a fragment is added to it.
    /// </summary>
    public sealed class FragmentContainerView : FrameLayout
    {
        public FragmentContainerView(Context context) : base(context) { }
        public FragmentContainerView(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public FragmentContainerView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        internal Fragment Fragmento { get; set; }

        /// <summary>
        /// This returns only the fragment set from android:name during inflation, so a container
        /// filled by a transaction gives null here; the library looks the fragment up in the
        /// fragment manager by the container's id.
        /// </summary>
        public T GetFragment<T>() where T : Fragment => (T)Fragmento;
    }

    internal static class FragmentosDoLayout
    {
        [ModuleInitializer]
        internal static void Registrar() => LayoutInflater.FragmentoDoLayout = Criar;

        static FragmentActivity AtividadeDe(Context contexto)
        {
            for (var c = contexto; c != null; c = (c as ContextWrapper)?.BaseContext)
                if (c is FragmentActivity a) return a;
            return null;
        }

        static View Criar(Context contexto, ViewGroup pai, IAttributeSet attrs)
        {
            string ns = LayoutInflater.NamespaceAndroid;
            var nome = attrs.GetAttributeValue(ns, "name") ?? attrs.GetAttributeValue(null, "class");
            var tag = attrs.GetAttributeValue(ns, "tag");
            int id = attrs.GetAttributeResourceValue(ns, "id", 0);
            int grafo = attrs.GetAttributeResourceValue(LayoutInflater.NamespaceApp, "navGraph", 0);
            bool ehTag = attrs is AtributosXml xml && xml.Elemento.Name.LocalName == "fragment";

            var gerenciador = Fragment.FragmentoInflando?.ChildFragmentManager
                ?? AtividadeDe(contexto)?.SupportFragmentManager
                ?? throw new InflateException("Fragments in a layout need a FragmentActivity context");

            if (!ehTag)
            {
                var container = new FragmentContainerView(contexto, attrs) { Id = id };
                if (nome == null && grafo != 0) nome = "androidx.navigation.fragment.NavHostFragment";
                if (nome == null) return container;
                if (id == 0) throw new Java.Lang.IllegalStateException("FragmentContainerView must have an android:id to add Fragment " + nome);
                var fragmento = Fragment.Instantiate(contexto, nome);
                if (fragmento is AndroidX.Navigation.Fragment.NavHostFragment host) host.GrafoDoLayout = grafo;
                fragmento.Container = container;
                container.Fragmento = fragmento;
                var transacao = gerenciador.BeginTransaction().SetReorderingAllowed(true).Add(id, fragmento, tag);
                if (attrs.GetAttributeBooleanValue(LayoutInflater.NamespaceApp, "defaultNavHost", false)) transacao.SetPrimaryNavigationFragment(fragmento);
                transacao.CommitNowAllowingStateLoss();
                return container;
            }

            int idDoPai = pai?.Id ?? 0;
            var existente = (id != 0 ? gerenciador.FindFragmentById(id) : null) ?? gerenciador.FindFragmentByTag(tag);
            var f = existente ?? Fragment.Instantiate(contexto, nome ?? throw new InflateException("<fragment> needs android:name"));
            f.DoLayout = true;
            f.Id = id != 0 ? id : idDoPai;
            f.ContainerId = idDoPai;
            f.Container = pai;
            if (tag != null) f.Tag = tag;
            if (!gerenciador.Tem(f)) gerenciador.Adicionar(f);
            if (f.View == null && f.Estado < Fragment.ComVista) f.MoverPara(Fragment.ComVista);
            if (f.View == null) throw new Java.Lang.IllegalStateException("Fragment " + nome + " did not create a view.");
            if (id != 0) f.View.Id = id;
            return f.View;
        }
    }
}
