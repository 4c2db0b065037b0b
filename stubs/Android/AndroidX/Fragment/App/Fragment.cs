// Stand-in for AndroidX.Fragment.App.Fragment (androidx.fragment): a piece of a screen with its own lifecycle, view and
// child fragments, moved through OnAttach/OnCreate/OnCreateView/OnViewCreated/OnStart/OnResume (and back down) by its
// FragmentManager.
using System;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.Lifecycle;
using CicloDeVida = AndroidX.Lifecycle.Lifecycle;

namespace AndroidX.Fragment.App
{
    public class Fragment : Java.Lang.Object, ILifecycleOwner, IViewModelStoreOwner, IActivityResultCaller
    {
        // The states a fragment goes through, in order.
        internal const int Inicial = 0, Criado = 1, ComVista = 2, Iniciado = 3, Retomado = 4;

        readonly LifecycleRegistry ciclo;
        FragmentManager filhos;
        ViewModelStore modelos;
        DonoDaVista donoDaVista;

        public Fragment() { ciclo = new LifecycleRegistry(this); }

        protected Fragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { ciclo = new LifecycleRegistry(this); }

        internal int Estado { get; set; }
        internal FragmentManager Gerenciador { get; set; }
        internal int ContainerId { get; set; }
        internal ViewGroup Container { get; set; }
        internal bool DoLayout { get; set; }
        internal bool Removido { get; set; }

        public Bundle Arguments { get; set; }
        public int Id { get; internal set; }
        public string Tag { get; internal set; }
        public View View { get; private set; }
        bool temMenu;
        bool menuVisivel = true;

        /// <summary>Whether the fragment adds items to the options menu; changing it while added rebuilds the menu.</summary>
        public bool HasOptionsMenu
        {
            get => temMenu;
            set
            {
                if (temMenu == value) return;
                temMenu = value;
                if (IsAdded && !IsHidden) Activity?.InvalidateOptionsMenu();
            }
        }

        public bool MenuVisibility
        {
            get => menuVisivel;
            set
            {
                if (menuVisivel == value) return;
                menuVisivel = value;
                if (temMenu && IsAdded && !IsHidden) Activity?.InvalidateOptionsMenu();
            }
        }
        public bool RetainInstance { get; set; }
        public bool IsHidden { get; internal set; }

        public FragmentActivity Activity => Gerenciador?.Atividade;
        public Context Context => Activity;
        public Resources Resources => RequireContext().Resources;
        public LayoutInflater LayoutInflater => LayoutInflater.From(RequireContext());
        public FragmentManager ParentFragmentManager => Gerenciador ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not associated with a fragment manager.");
        public FragmentManager FragmentManager => Gerenciador;
        public Fragment ParentFragment => Gerenciador?.Pai;
        public FragmentManager ChildFragmentManager => filhos ??= new FragmentManager(this);
        internal FragmentManager FilhosSeHouver => filhos;

        public bool IsAdded => Gerenciador != null && !Removido;
        /// <summary>
        /// True for any fragment without a manager, including one just made. The real property is
        /// true only after a detach transaction.
        /// </summary>
        public bool IsDetached => Gerenciador == null;
        public bool IsRemoving => Removido;
        public bool IsResumed => Estado >= Retomado;
        /// <summary>
        /// The real check also needs the view attached to a window.
        /// </summary>
        public bool IsVisible => IsAdded && !IsHidden && View != null && View.Visibility == ViewStates.Visible;
        public bool IsInLayout => DoLayout;

        public CicloDeVida Lifecycle => ciclo;
        public ILifecycleOwner ViewLifecycleOwner => donoDaVista ?? throw new Java.Lang.IllegalStateException("Can't access the Fragment View's LifecycleOwner when getView() is null");
        /// <summary>
        /// Made on first use even when the fragment has no manager; the real property throws
        /// IllegalStateException for a detached fragment.
        /// </summary>
        public ViewModelStore ViewModelStore => modelos ??= new ViewModelStore();

        public FragmentActivity RequireActivity() => Activity ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to an activity.");
        public Context RequireContext() => Context ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " not attached to a context.");
        public View RequireView() => View ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " did not return a View from onCreateView() or this was called before onCreateView().");
        public Bundle RequireArguments() => Arguments ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " does not have any arguments.");
        public Fragment RequireParentFragment() => ParentFragment ?? throw new Java.Lang.IllegalStateException("Fragment " + this + " is not a child Fragment.");

        public string GetString(int resId) => RequireContext().GetString(resId);
        public string GetString(int resId, params Java.Lang.Object[] formatArgs) => RequireContext().GetString(resId, formatArgs);

        public void SetHasOptionsMenu(bool hasMenu) => HasOptionsMenu = hasMenu;
        public void SetMenuVisibility(bool menuVisible) => MenuVisibility = menuVisible;

        public virtual void OnAttach(Context context) { }
        public virtual void OnCreate(Bundle savedInstanceState) { }
        public virtual View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) => null;
        public virtual void OnViewCreated(View view, Bundle savedInstanceState) { }
        [Obsolete] public virtual void OnActivityCreated(Bundle savedInstanceState) { }
        public virtual void OnViewStateRestored(Bundle savedInstanceState) { }
        public virtual void OnStart() { }
        public virtual void OnResume() { }
        public virtual void OnPause() { }
        public virtual void OnStop() { }
        public virtual void OnDestroyView() { }
        public virtual void OnDestroy() { }
        public virtual void OnDetach() { }
        public virtual void OnSaveInstanceState(Bundle outState) { }
        public virtual void OnHiddenChanged(bool hidden) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }
        public virtual void OnLowMemory() { }
        public virtual void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater) { }
        public virtual void OnPrepareOptionsMenu(IMenu menu) { }
        public virtual bool OnOptionsItemSelected(IMenuItem item) => false;
        public virtual bool OnContextItemSelected(IMenuItem item) => false;
        public virtual void OnActivityResult(int requestCode, int resultCode, Intent data) { }
        public virtual void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Android.Content.PM.Permission[] grantResults) { }

        public void StartActivity(Intent intent) => RequireActivity().StartActivity(intent);
        public void StartActivity(Intent intent, Bundle options) => RequireActivity().StartActivity(intent, options);

        [Obsolete]
        public void StartActivityForResult(Intent intent, int requestCode) => RequireActivity().IniciarParaFragmento(this, intent, requestCode);

        [Obsolete]
        public void RequestPermissions(string[] permissions, int requestCode) => RequireActivity().PedirPermissoesParaFragmento(this, permissions, requestCode);

        /// <summary>
        /// Registration waits for the first Launch and goes to the activity. The real fragment must
        /// call this before it is created and throws IllegalStateException later.
        /// </summary>
        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback) =>
            new LancadorDoFragmento(this, contract, callback);

        public override string ToString() => GetType().Name + "{" + Handle.ToString("x") + (Id != 0 ? " id=0x" + Id.ToString("x") : "") + (Tag != null ? " tag=" + Tag : "") + "}";

        // ---- moving through the states (called by the FragmentManager) ----

        internal void MoverPara(int alvo)
        {
            while (Estado < alvo)
            {
                switch (Estado)
                {
                    case Inicial: Criar(); break;
                    case Criado: CriarVista(); break;
                    case ComVista: Iniciar(); break;
                    case Iniciado: Retomar(); break;
                }
            }
            while (Estado > alvo)
            {
                switch (Estado)
                {
                    case Retomado: Pausar(); break;
                    case Iniciado: Parar(); break;
                    case ComVista: DestruirVista(); break;
                    case Criado: Destruir(); break;
                }
            }
        }

        void Criar()
        {
            OnAttach(Activity);
            // OnCreate, OnCreateView, OnViewCreated and OnViewStateRestored always get null here;
            // the real class passes the bundle saved before the fragment was recreated.
            OnCreate(null);
            Estado = Criado;
            ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnCreate);
            filhos?.MudarEstado(Criado);
        }

        void CriarVista()
        {
            var container = Container ?? Gerenciador.AcharContainer(ContainerId);
            var inflater = AoObterLayoutInflater(null);
            donoDaVista = new DonoDaVista();
            var anterior = FragmentoInflando;
            FragmentoInflando = this;
            try { View = OnCreateView(inflater, container, null); }
            finally { FragmentoInflando = anterior; }
            if (View != null)
            {
                if (container != null && !DoLayout && View.Parent == null) container.AddView(View);
                if (IsHidden) View.Visibility = ViewStates.Gone;
                OnViewCreated(View, null);
                // The view owner reaches created here, before OnViewStateRestored; in the real
                // class it does so after OnViewStateRestored.
                donoDaVista.Ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnCreate);
            }
            else donoDaVista = null;
            Estado = ComVista;
#pragma warning disable CS0612
            OnActivityCreated(null);
#pragma warning restore CS0612
            AposCriarVista();
            OnViewStateRestored(null);
            filhos?.MudarEstado(ComVista);
        }

        void Iniciar()
        {
            OnStart();
            Estado = Iniciado;
            ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnStart);
            donoDaVista?.Ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnStart);
            AoIniciar();
            filhos?.MudarEstado(Iniciado);
        }

        void Retomar()
        {
            OnResume();
            Estado = Retomado;
            ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnResume);
            donoDaVista?.Ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnResume);
            filhos?.MudarEstado(Retomado);
        }

        void Pausar()
        {
            filhos?.MudarEstado(Iniciado);
            donoDaVista?.Ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnPause);
            ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnPause);
            OnPause();
            Estado = Iniciado;
        }

        void Parar()
        {
            filhos?.MudarEstado(ComVista);
            donoDaVista?.Ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnStop);
            ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnStop);
            OnStop();
            AoParar();
            Estado = ComVista;
        }

        void DestruirVista()
        {
            filhos?.MudarEstado(Criado);
            donoDaVista?.Ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnDestroy);
            OnDestroyView();
            AoDestruirVista();
            if (View?.Parent is ViewGroup pai && !DoLayout) pai.RemoveView(View);
            View = null;
            donoDaVista = null;
            Estado = Criado;
        }

        void Destruir()
        {
            filhos?.MudarEstado(Inicial);
            ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnDestroy);
            OnDestroy();
            // Cleared on each destroy unless RetainInstance is set. The real store survives a
            // configuration change of the activity and is cleared only when the fragment goes for
            // good.
            if (!RetainInstance) modelos?.Clear();
            OnDetach();
            Estado = Inicial;
        }

        internal virtual LayoutInflater AoObterLayoutInflater(Bundle savedInstanceState) => LayoutInflater.From(RequireContext());
        internal virtual void AposCriarVista() { }
        internal virtual void AoIniciar() { }
        internal virtual void AoParar() { }
        internal virtual void AoDestruirVista() { }

        /// <summary>The fragment whose OnCreateView is running, so fragments in its layout become its children.</summary>
        [ThreadStatic] internal static Fragment FragmentoInflando;

        /// <summary>Creates a fragment from its class name (Java or C# spelling), as FragmentFactory does.</summary>
        public static Fragment Instantiate(Context context, string fname) => Instantiate(context, fname, null);

        public static Fragment Instantiate(Context context, string fname, Bundle args)
        {
            var tipo = Tipos.Achar(fname) ?? throw new InstantiationException("Unable to instantiate fragment " + fname + ": make sure class name exists");
            // A non-public constructor is accepted here; the real call needs a public empty
            // constructor and throws InstantiationException otherwise.
            var fragmento = (Fragment)Activator.CreateInstance(tipo, true);
            fragmento.Arguments = args;
            return fragmento;
        }

        public class InstantiationException : Java.Lang.RuntimeException
        {
            public InstantiationException(string msg) : base(msg) { }
        }

        sealed class DonoDaVista : Java.Lang.Object, ILifecycleOwner
        {
            public DonoDaVista() { Ciclo = new LifecycleRegistry(this); }
            public LifecycleRegistry Ciclo { get; }
            public CicloDeVida Lifecycle => Ciclo;
        }

        sealed class LancadorDoFragmento : ActivityResultLauncher
        {
            readonly Fragment fragmento;
            readonly ActivityResultContract contrato;
            readonly IActivityResultCallback retorno;
            ActivityResultLauncher registrado;

            public LancadorDoFragmento(Fragment fragmento, ActivityResultContract contrato, IActivityResultCallback retorno)
            {
                this.fragmento = fragmento;
                this.contrato = contrato;
                this.retorno = retorno;
            }

            public override ActivityResultContract Contract => contrato;

            public override void Launch(Java.Lang.Object input)
            {
                registrado ??= fragmento.RequireActivity().RegisterForActivityResult(contrato, retorno);
                registrado.Launch(input);
            }

            public override void Unregister() => registrado?.Unregister();
        }
    }
}
