/*
 * Last sign-up step: it collects the company name and phone, validates them, copies them into the
 * inherited DadosCadastro and passes it to LoginController.CadastrarConta. The controller's
 * callbacks then restart the app, send the user to login, or show an error on this screen.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.App;
using Core.Administrativo;
using Core.Administrativo.CriarConta;
using static Core.Empresas.InformacoesEmpresa;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Metricas.Interfaces;
using Core.Sincronizacao;

namespace App.Droid.Usuarios
{
    [Activity(Label = "PesquisaNomeETelefone")]
    public sealed class PesquisaNomeETelefone : PesquisaListagem
    {
        private EditText _nomeEmpresaEditText;
        private EditText _telefoneEditText;
        private Button _botaoComecarButton;
        private IMetricas _metricas;

        /// <summary>
        /// base.OnCreate already runs CriarListagem, so _metricas is set after the button is wired;
        /// it is only read once the button is clicked.
        /// </summary>
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            _metricas = Metricas.MetricasAndroidFactory.Make(this);
        }

        protected override void DefinirContentView()
        {
            var isTablet = Utils.UtilsAndroid.EstaUsandoTablet(this);
            SetContentView(isTablet ? Resource.Layout.pesquisa_nome_telefone_tablet : Resource.Layout.pesquisa_nome_telefone);
        }
        
        protected override void CriarListagem()
        {
            _nomeEmpresaEditText = FindViewById<EditText>(Resource.Id.pesquisa_nome_telefone_input_nomeEmpresa);
            _telefoneEditText = FindViewById<EditText>(Resource.Id.pesquisa_nome_telefone_telefone);
            // The listener applies the phone mask to the same field it watches, so that field is
            // handed to it.
            _telefoneEditText.AddTextChangedListener(new Utils.MascaraDeTelefoneListener { editText = _telefoneEditText });
            _botaoComecarButton = FindViewById<Button>(Resource.Id.pesquisa_nome_telefone_btn);
        
            _botaoComecarButton.Click += BotaoComecarButtonClick;
        }

        private bool FormIsValid()
        {
            // Errors from a previous attempt are cleared first. Both fields are then checked
            // without stopping early, so each invalid field shows its own message.
            _telefoneEditText.Error = _nomeEmpresaEditText.Error = null;
            var isValid = true;
        
            if (string.IsNullOrEmpty(_nomeEmpresaEditText.Text) || string.IsNullOrWhiteSpace(_nomeEmpresaEditText.Text))
            {
                _nomeEmpresaEditText.Error = "Escreva o nome da sua empresa";
                isValid = false;
            }
        
            // The length rule applies to the text after RemoverMascara, which must have 10 or more
            // characters.
            var telefoneFormatado = MascaraDeTelefone.RemoverMascara(_telefoneEditText.Text);
            if (string.IsNullOrEmpty(telefoneFormatado) || telefoneFormatado.Length < 10)
            {
                _telefoneEditText.Error = "Informe seu telefone com DDD";
                isValid = false;
            }
            
            return isValid;
        }

        private void BotaoComecarButtonClick(object sender, System.EventArgs e)
        {
            if (FormIsValid())
            {
                DadosCadastro.NomeEmpresa = _nomeEmpresaEditText.Text;
                // The phone is stored as typed, mask included, not the unmasked value checked in
                // validation.
                DadosCadastro.Telefone = _telefoneEditText.Text;

                // TentarExecutar receives the task that CadastrarConta returns; the four delegates
                // are the outcomes the controller can report back.
                TaskExceptions.TentarExecutar(
                    new LoginController(new Utils.AndroidDeviceContext(this), DevLogGateway.LogarErro)
                    {
                        Metricas = _metricas,
                    }.CadastrarConta(
                        DadosCadastro,
                        ReiniciarAplicativo,
                        FinalizarAtualizacaoSenha,
                        Erro,
                        ResultadoCadastrarConta
                    )
                );
            }
        }

        /// <summary>
        /// Only EmailExistente goes to login; any other status leaves the user on this screen with the
        /// message so the form can be sent again.
        /// </summary>
        private void ResultadoCadastrarConta(ResultadoCadastroConta resultado)
        {
            if (resultado.Status == StatusSincronizacao.EmailExistente)
            {
                RedirecionarParaLogin();
                return;
            }

            Utils.ActivityExtension.MostrarMensagemErro(this, resultado.Mensagem);
        }

        private void ReiniciarAplicativo(bool mostrarAbaOpcoes)
        {
            App.ReiniciarAplicativo(this, mostrarAbaOpcoes);
        }

        /// <summary>
        /// Finishing a password update is handled as a restart with the options tab not shown.
        /// </summary>
        private void FinalizarAtualizacaoSenha()
        {
            ReiniciarAplicativo(false);
        }

        /// <summary>
        /// A failed sync leaves the form and goes to login, carrying the failure message.
        /// </summary>
        private void Erro(ResultadoSincronizacao resultado)
        {
            RedirecionarParaLogin(resultado.Mensagem);
        }

        /// <summary>
        /// Login receives the typed email and password plus flags marking an existing account and a
        /// first login; mensagemErro defaults to empty when there is no error. Finish removes this
        /// screen, so back does not return to the form.
        /// </summary>
        private void RedirecionarParaLogin(string mensagemErro = "")
        {
            var proximaActivity = new Intent(this, typeof(LoginUsuario));
            proximaActivity.PutExtra("email", DadosCadastro.Email);
            proximaActivity.PutExtra("senha", DadosCadastro.Senha);
            proximaActivity.PutExtra("emailExistente", true);
            proximaActivity.PutExtra("PrimeiroLogin", true);
            proximaActivity.PutExtra("MensagemErro", mensagemErro);
            StartActivity(proximaActivity);
            Finish();
        }
    }
}
