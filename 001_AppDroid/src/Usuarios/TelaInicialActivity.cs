/*
 * Entry screen for signed-out users: one button opens account creation and another opens login,
 * both with PrimeiroLogin set, and tapping the logo ten times opens an internal settings screen.
 */
using Android.App;
using Android.Content;
using AndroidX.AppCompat.App;
using Android.OS;
using Android.Widget;

namespace App.Droid.Usuarios
{
    [Activity(Label = "TelaInicialActivity", ScreenOrientation = Android.Content.PM.ScreenOrientation.Portrait)]
    public class TelaInicialActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            SetContentView(Resource.Layout.tela_inicial);

            var vLogo = FindViewById<ImageView>(Resource.Id.tela_inicial_logo);
            // The logo's Tag holds the tap count and starts at zero for each new activity
            // instance.
            vLogo.Tag = 0;
            vLogo.Click += LogoClicado;
            
            ConfigurarBotaoCadastrar();
            ConfigurarBotaoLogar();

            base.OnCreate(savedInstanceState);
        }

        private void LogoClicado(object sender, System.EventArgs e)
        {
            var contadorClicksLogo = (ImageView)sender;
            // Tag holds a boxed int, so it is unboxed, incremented and stored back. The tenth tap
            // makes numero 10 and opens ConfiguracoesInternasActivity.
            var numero = (int)contadorClicksLogo.Tag + 1;
            contadorClicksLogo.Tag = numero;
            // Only exactly 10 triggers it; taps 11 and later keep counting without reopening the
            // screen.
            if (numero == 10)
            {
                StartActivity(new Intent(this, typeof(Opcoes.ConfiguracoesInternasActivity)));
            }
        }

        private void ConfigurarBotaoLogar()
        {
            FindViewById<Button>(Resource.Id.tela_inicial_logar).Click += (sender, args) =>
            {
                var proximaActividade = new Intent(this, typeof(LoginUsuario));
                proximaActividade.PutExtra("PrimeiroLogin", true);
                StartActivity(proximaActividade);
            };
        }

        private void ConfigurarBotaoCadastrar()
        {
            FindViewById<Button>(Resource.Id.tela_inicial_cadastrar).Click += (sender, args) =>
            {
                var proximaActivity = new Intent(this, typeof(CadastroConta));
                proximaActivity.PutExtra("PrimeiroLogin", true);
                StartActivity(proximaActivity);
            };
        }
    }
}
