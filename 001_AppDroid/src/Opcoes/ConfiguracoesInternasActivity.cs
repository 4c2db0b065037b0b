/*
 * Hidden settings screen with three actions: run the app-review check, switch between the sandbox
 * and production environments, and force a crash. OnCreate sets up the toolbar and then awaits
 * ConfigurarViews, which reads the sandbox state, keeps a native reviewer in a static field and
 * wires the three click handlers. Switching environments goes through a yes/no dialog. A yes flips
 * the sandbox flag, clears scheduled notifications and logs out. The logout callback then calls
 * MobileBD.RemoverTodosOsBancos and restarts the app.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Views;
using Android.Widget;
using App.Droid.AvaliacoesDoApp;
using App.Droid.Agenda.Notificacoes;
using App.Droid.Metricas;
using App.Droid.Utils;
using Core;
using Core.Administrativo;
using Core.AvaliacoesDoApp;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Sincronizacao;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;

namespace App.Droid.Opcoes
{
    [Activity(Label = "Configurações")]
    public class ConfiguracoesInternasActivity : AppCompatActivity
    {
        /// <summary>
        /// Static so that the static MostrarAvaliador can reach it. It holds the instance made by
        /// the latest ConfigurarViews run and stays null until one has run.
        /// </summary>
        static IAvaliadorNativo _avaliadorNativo;

        protected override async void OnCreate(Android.OS.Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.ConfiguracoesInternasView);

            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            Title = "Configurações";

            // The click handlers are attached only after the sandbox check finishes, so taps made
            // before that do nothing.
            await ConfigurarViews();
        }

        public override void OnBackPressed()
        {
            Finish();
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The toolbar up arrow closes the screen, and the item is still passed on to the base
            // class.
            if(item.ItemId == Android.Resource.Id.Home)
                Finish();
                
            return base.OnOptionsItemSelected(item);
        }

        async Task ConfigurarViews()
        {
            var estaEmModoSandbox = await Sincronizador.EstaEmModoSandboxAsync();
            _avaliadorNativo = AvaliadorNativoServiceFactory.Make(this);

            FindViewById<LinearLayout>(Resource.Id.avaliarButton).Click += MostrarAvaliador;
            FindViewById<TextView>(Resource.Id.Label_Texto_Sandbox).Text = estaEmModoSandbox ? "Sair do modo sandbox" : "Entrar em modo sandbox";
            FindViewById<LinearLayout>(Resource.Id.sandboxButton).Click += ConfirmarModoSandbox;
            FindViewById<LinearLayout>(Resource.Id.simularCrash).Click += GerarCrash;
        }

        async void ConfirmarModoSandbox(object sender, EventArgs e)
        {
            // The state is read again at click time instead of being taken from the label set in
            // ConfigurarViews.
            var estaEmModoSandbox = await Sincronizador.EstaEmModoSandboxAsync();

            var titulo = "Atenção!";
            // Names the environment being switched to: while in sandbox the message says
            // production, otherwise it says sandbox.
            var mensagemModoDeSandboxPara = estaEmModoSandbox ? "produção" : "sandbox";
            var mensagem = $"O aplicativo será reiniciado em ambiente de {mensagemModoDeSandboxPara}. Todos os dados não sincronizados serão perdidos. Deseja continuar?";

            var dialog = new CustomDialog(this, TipoDialog.SimNao, titulo, mensagem, null);
            dialog.BotaoClicado += AoResponderDialogSandbox;
            dialog.Show();
        }

        async void AoResponderDialogSandbox(Utils.TipoBotao botao)
        {
            if (botao == TipoBotao.Sim)
            {
                // The flag is flipped before logout, so it has already changed by the time the
                // databases are removed and the app restarts.
                var estaEmModoSandbox = await Sincronizador.EstaEmModoSandboxAsync();
                Sincronizador.HabilitarModoSandbox(!estaEmModoSandbox);

                var alarmeDeEventosService = AlarmeDeEventosService.Make(this, false);
                alarmeDeEventosService.LimparNotificacoes();

                var loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro)
                {
                    Metricas = MetricasAndroidFactory.Make(this)
                };
                loginController.FazerLogout(() =>
                {
                    MobileBD.RemoverTodosOsBancos();
                    App.ReiniciarAplicativo(this);
                });
            }
        }

        static void GerarCrash(object sender, EventArgs e)
        {
            // Throws a NullReferenceException that the handler does not catch.
            throw null;
        }

        static void MostrarAvaliador(object sender, EventArgs e)
        {
            var alertView = AlertViewFactory.Make();
            var preferencias = PreferenciasFactory.Make();
            var avaliador = new AvaliarAplicativoNaLoja(alertView, _avaliadorNativo, preferencias);
            // Moves the stored next-review date to yesterday just before the check runs. The
            // check's task is handed to TaskExceptions.TentarExecutar instead of being awaited.
            preferencias.Set("DATA_PROXIMA_AVALIACAO", DateTime.Today.AddDays(-1));
            TaskExceptions.TentarExecutar(avaliador.VerificarExibicaoAsync());
        }
    }
}
