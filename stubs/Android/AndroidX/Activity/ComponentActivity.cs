// Stand-in for AndroidX.Activity.ComponentActivity (androidx.activity): an activity that is a lifecycle owner (its
// Lifecycle follows OnCreate..OnDestroy), keeps its ViewModels until it is destroyed, launches activities for results
// through its registry and hosts menu providers.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.Core.View;
using AndroidX.Lifecycle;
using CicloDeVida = AndroidX.Lifecycle.Lifecycle;

namespace AndroidX.Activity
{
    public class ComponentActivity : Android.App.Activity, ILifecycleOwner, IViewModelStoreOwner, IActivityResultCaller, IMenuHost
    {
        readonly LifecycleRegistry ciclo;
        readonly List<IMenuProvider> provedores = new List<IMenuProvider>();
        readonly Dictionary<IMenuProvider, ILifecycleObserver> observadoresDeProvedor = new Dictionary<IMenuProvider, ILifecycleObserver>();
        ViewModelStore modelos;
        ActivityResultRegistry registro;

        public ComponentActivity() { ciclo = new LifecycleRegistry(this); }
        protected ComponentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { ciclo = new LifecycleRegistry(this); }

        public CicloDeVida Lifecycle => ciclo;
        public ViewModelStore ViewModelStore => modelos ??= new ViewModelStore();
        public ActivityResultRegistry ActivityResultRegistry => registro ??= new ActivityResultRegistry(this);

        internal override void AoMudarEstado(string novoEstado)
        {
            base.AoMudarEstado(novoEstado);
            switch (novoEstado)
            {
                case "Created": ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnCreate); break;
                case "Started": ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnStart); break;
                case "Resumed": ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnResume); break;
                case "Paused": ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnPause); break;
                case "Stopped": ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnStop); break;
                case "Destroyed":
                    ciclo.HandleLifecycleEvent(CicloDeVida.Event.OnDestroy);
                    if (!IsChangingConfigurations) modelos?.Clear();
                    break;
            }
        }

        public ActivityResultLauncher RegisterForActivityResult(ActivityResultContract contract, IActivityResultCallback callback) =>
            ActivityResultRegistry.Registrar(contract, callback);

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (ActivityResultRegistry.DispatchResult(requestCode, (int)resultCode, data)) return;
            base.OnActivityResult(requestCode, resultCode, data);
        }

        // ---- menu providers (IMenuHost) ----

        public void AddMenuProvider(IMenuProvider provider)
        {
            if (provedores.Contains(provider)) return;
            provedores.Add(provider);
            InvalidateMenu();
        }

        public void AddMenuProvider(IMenuProvider provider, ILifecycleOwner owner)
        {
            AddMenuProvider(provider);
            Vincular(provider, owner, (dono, e) => { if (e == CicloDeVida.Event.OnDestroy) RemoveMenuProvider(provider); });
        }

        public void AddMenuProvider(IMenuProvider provider, ILifecycleOwner owner, CicloDeVida.State state)
        {
            Vincular(provider, owner, (dono, e) =>
            {
                if (e == CicloDeVida.Event.UpTo(state)) AddMenuProvider(provider);
                else if (e == CicloDeVida.Event.DownFrom(state)) RetirarProvedor(provider);
                else if (e == CicloDeVida.Event.OnDestroy) RemoveMenuProvider(provider);
            });
        }

        void Vincular(IMenuProvider provider, ILifecycleOwner owner, Action<ILifecycleOwner, CicloDeVida.Event> aoMudar)
        {
            if (observadoresDeProvedor.TryGetValue(provider, out var antigo)) ((ILifecycleOwnerDoObservador)antigo).Dono.Lifecycle.RemoveObserver(antigo);
            var observador = new ObservadorDeProvedor(owner, aoMudar);
            observadoresDeProvedor[provider] = observador;
            owner.Lifecycle.AddObserver(observador);
        }

        void RetirarProvedor(IMenuProvider provider)
        {
            if (provedores.Remove(provider)) InvalidateMenu();
        }

        public void RemoveMenuProvider(IMenuProvider provider)
        {
            if (observadoresDeProvedor.TryGetValue(provider, out var observador))
            {
                observadoresDeProvedor.Remove(provider);
                ((ILifecycleOwnerDoObservador)observador).Dono.Lifecycle.RemoveObserver(observador);
            }
            RetirarProvedor(provider);
        }

        public void InvalidateMenu() => InvalidateOptionsMenu();

        internal override bool CriarPainelDeMenu(IMenu menu)
        {
            bool mostrar = base.CriarPainelDeMenu(menu);
            foreach (var p in provedores.ToList()) p.OnCreateMenu(menu, MenuInflater);
            return mostrar;
        }

        internal override bool PrepararPainelDeMenu(IMenu menu)
        {
            bool mostrar = base.PrepararPainelDeMenu(menu);
            foreach (var p in provedores.ToList()) p.OnPrepareMenu(menu);
            return mostrar;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (base.OnMenuItemSelected(featureId, item)) return true;
            // The featureId is ignored here, so providers see items from any panel, unlike
            // Android, which passes only options-panel items to them.
            return provedores.ToList().Any(p => p.OnMenuItemSelected(item));
        }

        interface ILifecycleOwnerDoObservador { ILifecycleOwner Dono { get; } }

        sealed class ObservadorDeProvedor : Java.Lang.Object, ILifecycleEventObserver, ILifecycleOwnerDoObservador
        {
            readonly Action<ILifecycleOwner, CicloDeVida.Event> aoMudar;
            public ObservadorDeProvedor(ILifecycleOwner dono, Action<ILifecycleOwner, CicloDeVida.Event> aoMudar) { Dono = dono; this.aoMudar = aoMudar; }
            public ILifecycleOwner Dono { get; }
            public void OnStateChanged(ILifecycleOwner source, CicloDeVida.Event e) => aoMudar(source, e);
        }
    }
}
