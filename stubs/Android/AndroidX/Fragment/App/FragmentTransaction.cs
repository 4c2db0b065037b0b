// Stand-in for AndroidX.Fragment.App.FragmentTransaction (androidx.fragment): a list of add/replace/remove/show/hide
// operations run together on the UI loop (Commit) or at once (CommitNow), optionally kept on the back stack.
using System.Collections.Generic;
using System.Linq;

namespace AndroidX.Fragment.App
{
    public abstract class FragmentTransaction : Java.Lang.Object
    {
        public const int TransitNone = 0;
        public const int TransitUnset = -1;
        public const int TransitEnterMask = 0x1000;
        public const int TransitExitMask = 0x2000;
        public const int TransitFragmentOpen = 1 | TransitEnterMask;
        public const int TransitFragmentClose = 2 | TransitExitMask;
        public const int TransitFragmentFade = 3 | TransitEnterMask;

        public abstract FragmentTransaction Add(Fragment fragment, string tag);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Add(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment);
        public abstract FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag);
        public abstract FragmentTransaction Remove(Fragment fragment);
        public abstract FragmentTransaction Hide(Fragment fragment);
        public abstract FragmentTransaction Show(Fragment fragment);
        public abstract FragmentTransaction Detach(Fragment fragment);
        public abstract FragmentTransaction Attach(Fragment fragment);
        public abstract FragmentTransaction AddToBackStack(string name);
        public abstract FragmentTransaction SetTransition(int transit);
        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit);
        public abstract FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit);
        public abstract FragmentTransaction SetReorderingAllowed(bool reorderingAllowed);
        public abstract FragmentTransaction SetPrimaryNavigationFragment(Fragment fragment);
        public abstract bool IsEmpty { get; }
        public abstract int Commit();
        public abstract int CommitAllowingStateLoss();
        public abstract void CommitNow();
        public abstract void CommitNowAllowingStateLoss();
    }

    internal sealed class BackStackRecord : FragmentTransaction
    {
        enum Tipo { Adicionar, Remover, Esconder, Mostrar, Primario }

        sealed class Op
        {
            public Tipo Tipo;
            public Fragment Fragmento;
            public List<Fragment> Substituidos = new List<Fragment>();
            public Fragment PrimarioAnterior;
        }

        readonly FragmentManager gerenciador;
        readonly List<(Tipo Tipo, Fragment Fragmento, int Container, string Tag, bool Substituir)> pedidos =
            new List<(Tipo, Fragment, int, string, bool)>();
        readonly List<Op> feitas = new List<Op>();
        bool naPilha;
        bool confirmada;

        public BackStackRecord(FragmentManager gerenciador) { this.gerenciador = gerenciador; }

        internal string Nome { get; private set; }

        public override FragmentTransaction Add(Fragment fragment, string tag) => Pedir(Tipo.Adicionar, fragment, 0, tag, false);
        public override FragmentTransaction Add(int containerViewId, Fragment fragment) => Pedir(Tipo.Adicionar, fragment, containerViewId, null, false);
        public override FragmentTransaction Add(int containerViewId, Fragment fragment, string tag) => Pedir(Tipo.Adicionar, fragment, containerViewId, tag, false);
        /// <summary>
        /// A zero container id is not rejected here, so Replace with 0 removes every fragment whose
        /// ContainerId is 0. The library throws IllegalArgumentException for a zero
        /// containerViewId.
        /// </summary>
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment) => Pedir(Tipo.Adicionar, fragment, containerViewId, null, true);
        public override FragmentTransaction Replace(int containerViewId, Fragment fragment, string tag) => Pedir(Tipo.Adicionar, fragment, containerViewId, tag, true);
        public override FragmentTransaction Remove(Fragment fragment) => Pedir(Tipo.Remover, fragment, 0, null, false);
        public override FragmentTransaction Hide(Fragment fragment) => Pedir(Tipo.Esconder, fragment, 0, null, false);
        public override FragmentTransaction Show(Fragment fragment) => Pedir(Tipo.Mostrar, fragment, 0, null, false);
        /// <summary>
        /// Detach is a plain remove here: without a back stack the fragment is destroyed and leaves
        /// the manager. The library keeps a detached fragment created and in its manager, and
        /// destroys only its view.
        /// </summary>
        public override FragmentTransaction Detach(Fragment fragment) => Pedir(Tipo.Remover, fragment, 0, null, false);
        public override FragmentTransaction Attach(Fragment fragment) => Pedir(Tipo.Adicionar, fragment, fragment.ContainerId, fragment.Tag, false);
        public override FragmentTransaction SetPrimaryNavigationFragment(Fragment fragment) => Pedir(Tipo.Primario, fragment, 0, null, false);

        public override FragmentTransaction AddToBackStack(string name)
        {
            naPilha = true;
            Nome = name;
            return this;
        }

        /// <summary>
        /// Transitions, custom animations and reordering are accepted and dropped; the library
        /// animates fragment views and may reorder operations with them.
        /// </summary>
        public override FragmentTransaction SetTransition(int transit) => this;
        public override FragmentTransaction SetCustomAnimations(int enter, int exit) => this;
        public override FragmentTransaction SetCustomAnimations(int enter, int exit, int popEnter, int popExit) => this;
        public override FragmentTransaction SetReorderingAllowed(bool reorderingAllowed) => this;
        public override bool IsEmpty => pedidos.Count == 0;

        FragmentTransaction Pedir(Tipo tipo, Fragment fragmento, int container, string tag, bool substituir)
        {
            if (fragmento != null && tipo == Tipo.Adicionar)
            {
                if (tag != null) fragmento.Tag = tag;
                // The tag and container id are overwritten silently; the library throws
                // IllegalStateException when a fragment already has a different tag or container
                // id.
                if (container != 0) fragmento.Id = fragmento.ContainerId = container;
            }
            pedidos.Add((tipo, fragmento, container, tag, substituir));
            return this;
        }

        public override int Commit() => Confirmar(false);
        public override int CommitAllowingStateLoss() => Confirmar(false);

        public override void CommitNow()
        {
            // This also runs a transaction marked with AddToBackStack, which the library's
            // CommitNow rejects with IllegalStateException.
            Confirmar(true);
        }

        public override void CommitNowAllowingStateLoss() => CommitNow();

        int Confirmar(bool agora)
        {
            if (confirmada) throw new Java.Lang.IllegalStateException("commit already called");
            confirmada = true;
            int indice = naPilha ? gerenciador.Empilhar(this) : -1;
            if (agora) Executar();
            else gerenciador.Agendar(this);
            return indice;
        }

        internal void Executar()
        {
            foreach (var pedido in pedidos)
            {
                var op = new Op { Tipo = pedido.Tipo, Fragmento = pedido.Fragmento };
                switch (pedido.Tipo)
                {
                    case Tipo.Adicionar:
                        if (pedido.Substituir)
                        {
                            foreach (var antigo in gerenciador.Fragments.Where(f => f.ContainerId == pedido.Container && f != pedido.Fragmento).ToList())
                            {
                                op.Substituidos.Add(antigo);
                                gerenciador.Remover(antigo, naPilha);
                            }
                        }
                        gerenciador.Adicionar(pedido.Fragmento);
                        break;
                    case Tipo.Remover: gerenciador.Remover(pedido.Fragmento, naPilha); break;
                    case Tipo.Esconder: gerenciador.MudarVisibilidade(pedido.Fragmento, true); break;
                    case Tipo.Mostrar: gerenciador.MudarVisibilidade(pedido.Fragmento, false); break;
                    case Tipo.Primario:
                        op.PrimarioAnterior = gerenciador.PrimaryNavigationFragment;
                        gerenciador.PrimaryNavigationFragment = pedido.Fragmento;
                        break;
                }
                feitas.Add(op);
            }
        }

        /// <summary>Undoes the operations, last first (popping the back stack).</summary>
        internal void Desfazer()
        {
            for (int i = feitas.Count - 1; i >= 0; i--)
            {
                var op = feitas[i];
                switch (op.Tipo)
                {
                    case Tipo.Adicionar:
                        gerenciador.Remover(op.Fragmento);
                        foreach (var antigo in op.Substituidos) gerenciador.Adicionar(antigo);
                        break;
                    case Tipo.Remover: gerenciador.Adicionar(op.Fragmento); break;
                    case Tipo.Esconder: gerenciador.MudarVisibilidade(op.Fragmento, false); break;
                    case Tipo.Mostrar: gerenciador.MudarVisibilidade(op.Fragmento, true); break;
                    case Tipo.Primario: gerenciador.PrimaryNavigationFragment = op.PrimarioAnterior; break;
                }
            }
            feitas.Clear();
        }
    }
}
