/*
 * First survey step: the user picks one of four profiles, which is written into the sign-up data
 * received as JSON and forwarded, again as JSON, to PesquisaSegmento. Each button handler only
 * names its Perfil value, and ProximaEtapa does the rest.
 */
using Android.App;
using Android.Content;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Core.Administrativo.CriarConta;
using static Core.Empresas.InformacoesEmpresa;
using Newtonsoft.Json;
using System;
using Android.Widget;

namespace App.Droid.Usuarios
{
    [Activity(Label = "Escolha um perfil", Theme = "@style/AppTheme")]
    public class PesquisaPerfil : AppCompatActivity
    {
        private Button _botaoRepresentante;
        private Button _botaoDistribuidora;
        private Button _botaoIndustria;
        private Button _botaoOutro;
        private DadosCadastro _dadosCadastro;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.pesquisa_perfil);
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            SetSupportActionBar(toolbar);

            SupportActionBar.SetDisplayHomeAsUpEnabled(true);

            // The deserialized object is kept for the activity's life; each choice changes it in
            // place before it is sent on.
            _dadosCadastro = JsonConvert.DeserializeObject<DadosCadastro>(Intent.Extras.GetString("dadosCadastro"));

            _botaoRepresentante = FindViewById<Button>(Resource.Id.botao_representante_industria);
            _botaoDistribuidora = FindViewById<Button>(Resource.Id.botao_distribuidor);
            _botaoIndustria = FindViewById<Button>(Resource.Id.botao_industria);
            _botaoOutro = FindViewById<Button>(Resource.Id.botao_outro);

            // The four buttons map one-to-one to Representante, Distribuidora, Industria and
            // Outro.
            _botaoRepresentante.Click += BotaoRepresentanteClicado;
            _botaoDistribuidora.Click += BotaoDistribuidoraClicado;
            _botaoIndustria.Click += BotaoIndustriaClicado;
            _botaoOutro.Click += BotaoOutroClicado;
        }

        private void BotaoRepresentanteClicado(object sender, EventArgs e)
        {
            ProximaEtapa(Perfil.Representante);
        }

        private void BotaoDistribuidoraClicado(object sender, EventArgs e)
        {
            ProximaEtapa(Perfil.Distribuidora);
        }

        private void BotaoIndustriaClicado(object sender, EventArgs e)
        {
            ProximaEtapa(Perfil.Industria);
        }

        private void BotaoOutroClicado(object sender, EventArgs e)
        {
            ProximaEtapa(Perfil.Outro);
        }

        private void ProximaEtapa(Perfil perfil)
        {
            var proximaActivity = new Intent(this, typeof(PesquisaSegmento));
            // Perfil is stored as its int value; PesquisaListagem casts it back to Perfil? to
            // choose its title.
            _dadosCadastro.Perfil = (int)perfil;
            proximaActivity.PutExtra("dadosCadastro", JsonConvert.SerializeObject(_dadosCadastro));
            // This screen is not finished, so pressing back returns here, and a new choice
            // overwrites Perfil before the next serialization.
            StartActivity(proximaActivity);
        }
    }
}
