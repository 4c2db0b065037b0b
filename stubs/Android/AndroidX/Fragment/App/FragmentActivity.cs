// Stand-in for AndroidX.Fragment.App.FragmentActivity (androidx.fragment): an activity with a SupportFragmentManager whose
// fragments follow the activity's lifecycle, take part in its options menu and back press, and get their results.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class FragmentActivity : AndroidX.Activity.ComponentActivity
    {
        const int PrimeiroCodigoDeFragmento = 0x20000;

        readonly Dictionary<int, (Fragment Fragmento, int Codigo)> pedidosDeFragmentos = new Dictionary<int, (Fragment, int)>();
        FragmentManager fragmentos;
        int proximoCodigo = PrimeiroCodigoDeFragmento;

        public FragmentActivity() { }
        protected FragmentActivity(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public FragmentManager SupportFragmentManager => fragmentos ??= new FragmentManager(this);

        // The fragments are created with the activity (as FragmentActivity.onCreate does), so layout fragments exist
        // right after SetContentView; their views are made when the activity starts.
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Fragments are not recreated from savedInstanceState in this stub, unlike the
            // library's FragmentActivity, which restores its saved fragments in onCreate.
            SupportFragmentManager.MudarEstado(Fragment.Criado);
        }

        protected override void OnStart()
        {
            base.OnStart();
            SupportFragmentManager.MudarEstado(Fragment.ComVista);
            SupportFragmentManager.MudarEstado(Fragment.Iniciado);
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();
            SupportFragmentManager.MudarEstado(Fragment.Retomado);
        }

        protected override void OnPause()
        {
            base.OnPause();
            SupportFragmentManager.MudarEstado(Fragment.Iniciado);
        }

        protected override void OnStop()
        {
            base.OnStop();
            SupportFragmentManager.MudarEstado(Fragment.ComVista);
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            SupportFragmentManager.MudarEstado(Fragment.Inicial);
        }

        public override void OnBackPressed()
        {
            if (SupportFragmentManager.VoltarNaPilha()) return;
            base.OnBackPressed();
        }

        internal override bool CriarPainelDeMenu(IMenu menu)
        {
            bool mostrar = base.CriarPainelDeMenu(menu);
            foreach (var f in SupportFragmentManager.ComMenu().Where(f => f.HasOptionsMenu).ToList())
                f.OnCreateOptionsMenu(menu, MenuInflater);
            return mostrar;
        }

        internal override bool PrepararPainelDeMenu(IMenu menu)
        {
            bool mostrar = base.PrepararPainelDeMenu(menu);
            foreach (var f in SupportFragmentManager.ComMenu().Where(f => f.HasOptionsMenu).ToList())
                f.OnPrepareOptionsMenu(menu);
            return mostrar;
        }

        public override bool OnMenuItemSelected(int featureId, IMenuItem item)
        {
            if (base.OnMenuItemSelected(featureId, item)) return true;
            return SupportFragmentManager.ComMenu().Where(f => f.HasOptionsMenu).ToList().Any(f => f.OnOptionsItemSelected(item));
        }

        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig)
        {
            base.OnConfigurationChanged(newConfig);
            foreach (var f in SupportFragmentManager.Todos().ToList()) f.OnConfigurationChanged(newConfig);
        }

        public override void OnLowMemory()
        {
            base.OnLowMemory();
            foreach (var f in SupportFragmentManager.Todos().ToList()) f.OnLowMemory();
        }

        // ---- results and permissions asked by fragments ----

        internal void IniciarParaFragmento(Fragment fragmento, Intent intent, int requestCode)
        {
            if (requestCode < 0) { StartActivity(intent); return; }
            int codigo = proximoCodigo++;
            pedidosDeFragmentos[codigo] = (fragmento, requestCode);
            StartActivityForResult(intent, codigo);
        }

        internal void PedirPermissoesParaFragmento(Fragment fragmento, string[] permissoes, int requestCode)
        {
            int codigo = proximoCodigo++;
            pedidosDeFragmentos[codigo] = (fragmento, requestCode);
            RequestPermissions(permissoes, codigo);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Android.App.Result resultCode, Intent data)
        {
            if (pedidosDeFragmentos.TryGetValue(requestCode, out var pedido))
            {
                pedidosDeFragmentos.Remove(requestCode);
                pedido.Fragmento.OnActivityResult(pedido.Codigo, (int)resultCode, data);
                return;
            }
            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override void OnRequestPermissionsResult(int requestCode, string[] permissions, [GeneratedEnum] Permission[] grantResults)
        {
            if (pedidosDeFragmentos.TryGetValue(requestCode, out var pedido))
            {
                pedidosDeFragmentos.Remove(requestCode);
                pedido.Fragmento.OnRequestPermissionsResult(pedido.Codigo, permissions, grantResults);
                return;
            }
            base.OnRequestPermissionsResult(requestCode, permissions, grantResults);
        }
    }
}
