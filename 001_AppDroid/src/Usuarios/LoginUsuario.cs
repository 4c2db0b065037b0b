/*
 * Two activities make up the sign-in flow: one signs in with email and password, and the other
 * creates a new account. The sign-in screen reads intent extras that decide whether it shows a
 * warning dialog, logs the user out, shows an error or submits at once. When submitting, it checks
 * that both fields are filled, locks the orientation and inputs, and hands the trimmed credentials
 * to LoginController.ValidarEmailSenha with callbacks for each outcome. The sign-up screen
 * validates its fields the same way and passes a DadosCadastro to LoginController.ValidarCadastro.
 * On an existing email it reopens the sign-in screen with the credentials and the "emailExistente"
 * extra, so that screen submits them without further input.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Core.Administrativo;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Metricas.Interfaces;
using Core.Sincronizacao;
using SQLite;
using Google.Android.Material.TextField;
using Core.Sincronizacao.UI;
using Android.Net;
using System.Linq;
using System.Collections.Generic;
using App.Droid.Metricas;
using App.Droid.Navegacao;
using Android.Runtime;
using AndroidX.Lifecycle;
using App.Droid.Utils;
using App.Droid.Agenda.Notificacoes;
using AndroidX.AppCompat.Widget;
using App.Droid.Sincronizacao;
using static App.Droid.Utils.ScreenOrientationActivityExtension;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using FragmentTransaction = AndroidX.Fragment.App.FragmentTransaction;
using App.Droid.Usuarios.Presenters;

namespace App.Droid.Usuarios
{
    /// <summary>
    /// Listing Orientation and KeyboardHidden in ConfigurationChanges keeps Android from recreating
    /// the activity on those changes, so the fields and flags read in OnCreate survive them.
    /// </summary>
    [Activity(Label = "activity_login", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden, ScreenOrientation = ScreenOrientation.Portrait)]
    public class LoginUsuario : AppCompatActivity, IDialogInterfaceOnCancelListener
    {
        /// <summary>
        /// One controller serves both sign-in validation and logout; it is built in OnCreate before
        /// anything else.
        /// </summary>
        LoginController _loginController;
        TextInputLayout _emailInputLayout;
        TextInputLayout _senhaInputLayout;
        TextInputEditText _emailInputEditText;
        TextInputEditText _senhaInputEditText;
        Button _botaoEntrar;
        Button _botaoVoltar;
        TextView _recuperarSenha;
        TextView _avisoDePrivacidade;
        /// <summary>
        /// Read from the "AtualizarSenha" extra; when true, the warning dialog is shown and the
        /// email is replaced by the stored email of the session's collaborator.
        /// </summary>
        bool _atualizarSenha;
        bool _perdeuAcesso;
        /// <summary>
        /// Passed to ValidarEmailSenha on every submit; DeslogarColaborador forces it to true, so a
        /// login after a forced logout counts as a first login.
        /// </summary>
        bool _primeiroLogin;
        /// <summary>
        /// Set by CadastroConta when the typed email already has an account; it makes OnCreate call
        /// Entrar with the email and password passed in the extras.
        /// </summary>
        bool _emailExistente;
        bool _colaboradorBloqueado;
        /// <summary>
        /// When non-empty, it is shown on open and OnCreate returns early, so it also blocks the
        /// automatic submit driven by _emailExistente.
        /// </summary>
        string _mensagemErro;
        protected override void OnCreate(Bundle bundle)
        {
            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);

            // Android requires window features to be requested before any content view is set, so
            // this comes before SetContentView.
            RequestWindowFeature(WindowFeatures.NoTitle);

            base.OnCreate(bundle);

            // Missing boolean extras default to false and a missing "MensagemErro" gives null, so
            // a plain launch of the activity shows an empty form.
            _atualizarSenha = Intent.GetBooleanExtra("AtualizarSenha", false);
            _perdeuAcesso = Intent.GetBooleanExtra("PerdeuAcesso", false);
            _primeiroLogin = Intent.GetBooleanExtra("PrimeiroLogin", false);
            _emailExistente = Intent.GetBooleanExtra("emailExistente", false);
            _colaboradorBloqueado = Intent.GetBooleanExtra("ColaboradorBloqueado", false);
            _mensagemErro = Intent.GetStringExtra("MensagemErro");

            SetContentView(Resource.Layout.activity_login);
            _emailInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_email);
            _emailInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);
            _senhaInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_senha);
            _senhaInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);

            _emailInputEditText = FindViewById<TextInputEditText>(Resource.Id.inputEmailEditText);
            _emailInputEditText.SetRawInputType(InputTypes.ClassText | InputTypes.TextVariationEmailAddress | InputTypes.TextFlagNoSuggestions);
            _senhaInputEditText = FindViewById<TextInputEditText>(Resource.Id.inputSenhaEditText);

            _botaoEntrar = FindViewById<Button>(Resource.Id.button_entrar);
            _botaoEntrar.Click += (sender, args) => Entrar();

            _botaoVoltar = FindViewById<Button>(Resource.Id.button_cancelar);
            _botaoVoltar.Click += BotaoCancelarClicado;

            _recuperarSenha = FindViewById<TextView>(Resource.Id.textViewRecuperarSenha);
            _recuperarSenha.Click += LinkRecuperarSenhaClicado;

            _avisoDePrivacidade = FindViewById<TextView>(Resource.Id.avisoDePrivacidade);
            _avisoDePrivacidade.Click += LinkAvisoDePrivacidadeClicado;

            // One dialog covers both cases; ExibirDialogDadosDeAcessoDesatualizados shows the
            // description text for each flag that is set, so both texts can appear together.
            if (_atualizarSenha || _perdeuAcesso)
            {
                ExibirDialogDadosDeAcessoDesatualizados();
            }

            // Pressing Enter in the password field submits the form through KeyListenerSenha.
            _senhaInputEditText.SetOnKeyListener(new KeyListenerSenha(this));
            // These extras are null unless the caller supplies them, as CadastroConta does when it
            // redirects here.
            _emailInputEditText.Text = this.Intent.GetStringExtra("email");
            _senhaInputEditText.Text = this.Intent.GetStringExtra("senha");

            // A collaborator is loaded only when the session holds a positive id, and its email
            // overrides the prefilled one only in the password-update flow.
            if (Sessao.sessao.ColaboradorId > 0)
            {
                Colaborador colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);

                if (_atualizarSenha)
                    _emailInputEditText.Text = colaborador.Email.Trim();
            }

            // A blocked collaborator is logged out before the error check below, so a message and
            // the logout can both happen on the same open.
            if (_colaboradorBloqueado)
                DeslogarColaborador();

            if (!string.IsNullOrEmpty(_mensagemErro))
            {
                this.MostrarMensagemErro(_mensagemErro);
                return;
            }

            // Submits at once with the email and password taken from the extras.
            if (_emailExistente)
                Entrar();
        }

        /// <summary>
        /// Clears scheduled notifications, gives the controller a metrics instance before
        /// FazerLogout runs, and logs out with an empty completion callback.
        /// </summary>
        void DeslogarColaborador()
        {
            AlarmeDeEventosService.Make(this, false).LimparNotificacoes();
            _loginController.Metricas = MetricasAndroidFactory.Make(this);
            _loginController.FazerLogout(() => { });
            _primeiroLogin = true;
        }

        void BotaoCancelarClicado(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        /// <summary>
        /// Inflates the dialog layout, reveals the matching description texts and closes the dialog
        /// when its confirm button is tapped.
        /// </summary>
        void ExibirDialogDadosDeAcessoDesatualizados()
        {
            var dialogView = LayoutInflater.Inflate(Resource.Layout.texto_dialog_acesso_desatualizado, null);

            if (_atualizarSenha)
                dialogView.FindViewById<TextView>(Resource.Id.text_desc_atualizar_senha).Visibility = ViewStates.Visible;

            if (_perdeuAcesso)
                dialogView.FindViewById<TextView>(Resource.Id.text_desc_perdeu_acesso).Visibility = ViewStates.Visible;

            var dialog = new CustomDialog(this, dialogView);

            dialogView.FindViewById<Button>(Resource.Id.button_confirmar).Click += (sender, args) => dialog.Dismiss();

            dialog.Show();
        }

        /// <summary>
        /// Clears old errors, then checks the email first and the password second; only the first
        /// empty field gets an error. A valid form locks orientation and inputs, and the
        /// controller's task goes to TaskExceptions.TentarExecutar instead of being awaited, so
        /// Entrar returns before validation ends and the outcome arrives through one of the five
        /// callbacks.
        /// </summary>
        void Entrar()
        {
            _emailInputLayout.Error = _senhaInputLayout.Error = null;
            _emailInputLayout.ErrorEnabled = _senhaInputLayout.ErrorEnabled = false;

            if (string.IsNullOrWhiteSpace(_emailInputEditText.Text))
            {
                // Fetches the layout by id again and reapplies the hint style before setting the
                // error text.
                _emailInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_email);
                _emailInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);
                _emailInputLayout.Error = "Informe seu email de acesso.";
                _emailInputLayout.ErrorEnabled = true;
                return;
            }

            if (string.IsNullOrWhiteSpace(_senhaInputEditText.Text))
            {
                _senhaInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_senha);
                _senhaInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);
                _senhaInputLayout.Error = "Informe sua senha de acesso.";
                _senhaInputLayout.ErrorEnabled = true;
                return;
            }

            // The lock taken here is released by ErroValidacaoSenha and by
            // ApresentarNovoSincronizador; ReiniciarAplicativo and FinalizarAtualizacaoSenha
            // restart the app instead.
            this.BloquearOrientacao();
            BloquearBotoes();
            TaskExceptions.TentarExecutar(_loginController.ValidarEmailSenha(
                _emailInputEditText.Text.Trim(),
                _senhaInputEditText.Text.Trim(),
                _primeiroLogin,
                EscolherEmpresas,
                ReiniciarAplicativo,
                FinalizarAtualizacaoSenha,
                ErroValidacaoSenha,
                ApresentarNovoSincronizador));
        }

        /// <summary>
        /// Called when the credentials match accounts in several companies. The dialog lists
        /// company names in the same order as the list, so tapping the second name (Which = 1)
        /// syncs colaboradores[1]. Cancelling reaches OnCancel, and no dialog is shown if the
        /// screen is no longer active.
        /// </summary>
        void EscolherEmpresas(List<ColaboradorMulticonta> colaboradores)
        {
            var dialog = new Android.App.AlertDialog.Builder(this);
            dialog.SetTitle(Resources.GetString(Resource.String.escolher_empresa_login));
            dialog.SetItems(colaboradores.Select(e => e.NomeEmpresa).ToArray(),
                (s, a) =>  ApresentarNovoSincronizador(colaboradores[a.Which]));

            dialog.SetOnCancelListener(this);

            if (this.TelaNaoEstaAtiva())
                return;

            dialog.Show();
        }

        /// <summary>
        /// If the activity is not resumed, it undoes the lock from Entrar and returns without
        /// showing the sync fragment. Otherwise the fragment signs in and syncs the chosen account.
        /// Finishing the sync releases the lock, and an ErroLogin result logs the collaborator out
        /// and shows the server message.
        /// </summary>
        private void ApresentarNovoSincronizador(ColaboradorMulticonta colaborador)
        {
            if (Lifecycle.CurrentState != Lifecycle.State.Resumed)
            {
                this.LiberarOrientacao();
                LiberarBotoes();
                return;
            }

            var fragment = SincronizacaoFragment.ApresentarModoLogarESincronizar(this, colaborador);
            fragment.AoFinalizarSincronizacao += (_, __) =>
            {
                this.LiberarOrientacao();
                LiberarBotoes();
            };
            fragment.AoFinalizarSincronizacaoComResultado += (_, args) =>
            {
                if (args.Resultado.Status == StatusSincronizacao.ErroLogin)
                {
                    DeslogarColaborador();
                    this.MostrarMensagemErro(args.Resultado.Mensagem);
                }
            };
        }

        void ReiniciarAplicativo(bool mostrarOpcoes)
        {
            // mostrarOpcoes is forwarded unchanged to App.ReiniciarAplicativo.
            App.ReiniciarAplicativo(this, mostrarOpcoes);
        }

        void FinalizarAtualizacaoSenha()
        {
            // Finishing a password update restarts with mostrarOpcoes set to true.
            ReiniciarAplicativo(true);
        }

        /// <summary>
        /// A blank message shows no error, but orientation and inputs are still released so the
        /// user can try again.
        /// </summary>
        void ErroValidacaoSenha(ResultadoSincronizacao resultado)
        {
            if (!string.IsNullOrWhiteSpace(resultado.Mensagem))
                this.MostrarMensagemErro(resultado.Mensagem);

            this.LiberarOrientacao();
            LiberarBotoes();
        }

        void LiberarBotoes()
        {
            // Re-enables the submit button and both text fields.
            _botaoEntrar.Enabled = _senhaInputEditText.Enabled = _emailInputEditText.Enabled = true;
        }

        /// <summary>
        /// Disables the submit button and the password field and hides the soft keyboard for both
        /// fields.
        /// </summary>
        void BloquearBotoes()
        {
            _botaoEntrar.Enabled = _senhaInputEditText.Enabled = false;
            TecladoUtils.SumirTeclado(this, _emailInputEditText);
            TecladoUtils.SumirTeclado(this, _senhaInputEditText);
        }

        /// <summary>
        /// async void, as event handlers require: the URL comes from ObterUrlDaAplicacao for the
        /// password-resend path and opens in an external activity. When no installed app can handle
        /// the intent, the resulting ActivityNotFoundException is logged instead of ending the app.
        /// </summary>
        async void LinkRecuperarSenhaClicado(object sender, EventArgs e)
        {
            string url = await ObterUrlDaAplicacao.ExecutarAsync("/reenvio-senha/");
            Intent intent = UtilsAndroid.CriarAberturaUrl(url);

            try
            {
                StartActivity(intent);
            }
            catch (ActivityNotFoundException excecao)
            {
                DevLogGateway.LogarErro(excecao);
            }
        }

        void LinkAvisoDePrivacidadeClicado(object sender, EventArgs e)
        {
            // Opens the privacy notice document through NavegarParaUrlPresenter.
            new NavegarParaUrlPresenter(this, "https://docs.google.com/viewer?url=https://privacy.example/documentos/aviso-de-privacidade.pdf").Executar();
        }

        /// <summary>
        /// Runs when the company choice dialog is dismissed without a choice; it re-enables the
        /// inputs.
        /// </summary>
        public void OnCancel(IDialogInterface dialog)
        {
            LiberarBotoes();
        }

        /// <summary>
        /// Derives from Java.Lang.Object so the managed class can implement the Java listener
        /// interface that SetOnKeyListener expects.
        /// </summary>
        private class KeyListenerSenha : Java.Lang.Object, View.IOnKeyListener
        {
            readonly LoginUsuario _activity;

            public KeyListenerSenha(LoginUsuario activity)
            {
                _activity = activity;
            }

            public bool OnKey(View v, Keycode keyCode, KeyEvent e)
            {
                bool firedKeyEvent;

                // Returning true for Enter consumes the event; every other key returns false, so
                // normal typing still reaches the field.
                if (keyCode == Keycode.Enter)
                {
                    _activity.Entrar();
                    firedKeyEvent = true;
                }
                else
                    firedKeyEvent = false;

                return firedKeyEvent;
            }
        }
    }

    /// <summary>
    /// AdjustPan pans the window to keep the focused field visible when the soft keyboard opens.
    /// </summary>
    [Activity(Label = "NovoCadastroConta", ScreenOrientation = ScreenOrientation.Portrait, WindowSoftInputMode = SoftInput.AdjustPan)]
    public class CadastroConta : AppCompatActivity
    {
        TextInputEditText _nomeUsuario;
        TextInputEditText _email;
        TextInputEditText _senha;
        TextInputLayout _nomeInputLayout;
        TextInputLayout _emailInputLayout;
        TextInputLayout _senhaInputLayout;
        Button _botaoCadastro;
        TextView _textLGPD;
        /// <summary>
        /// Forwarded unchanged to LoginUsuario when the email already exists.
        /// </summary>
        bool _primeiroLogin;
        LoginController _loginController;
        /// <summary>
        /// Kept after submission so the Sucesso branch can use its email and serialize it for the
        /// next screen.
        /// </summary>
        Core.Administrativo.CriarConta.DadosCadastro _dadosCadastro;
        IMetricas _metricas;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            _loginController = new LoginController(new AndroidDeviceContext(this), DevLogGateway.LogarErro);
            _metricas = MetricasAndroidFactory.Make(this);
            _primeiroLogin = Intent.GetBooleanExtra("PrimeiroLogin", false);

            SetContentView(Resource.Layout.activity_cadastro);

            _nomeUsuario = FindViewById<TextInputEditText>(Resource.Id.input_nomeUsuario);
            // The first edit of the name logs the "iniciou_form_trial" event, and the handler then
            // unsubscribes itself, so the event is logged once per activity instance.
            _nomeUsuario.TextChanged += AlterouCampoNomeUsuario;

            _email = FindViewById<TextInputEditText>(Resource.Id.inputEmailEditText);
            _email.SetRawInputType(InputTypes.ClassText | InputTypes.TextVariationEmailAddress | InputTypes.TextFlagNoSuggestions);

            _senha = FindViewById<TextInputEditText>(Resource.Id.inputSenhaEditText);
            _senha.SetRawInputType(InputTypes.MaskClass | InputTypes.TextFlagNoSuggestions);

            _nomeInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_nomeUsuarioLayout);
            _nomeInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);
            _emailInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_emailLayout);
            _emailInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);
            _senhaInputLayout = FindViewById<TextInputLayout>(Resource.Id.input_senhaLayout);
            _senhaInputLayout.SetHintTextAppearance(Resource.Style.TextInputLayout);

            _botaoCadastro = FindViewById<Button>(Resource.Id.button_cadastro);
            _botaoCadastro.Click += BotaoCadastroClicado;

            // Cancel closes the screen without submitting anything.
            FindViewById<Button>(Resource.Id.button_cancelar).Click += (sender, args) => Finish();

            ConfigurarLinkLGPD();
        }

        /// <summary>
        /// The presenter builds the formatted consent text, and LinkMovementMethod makes the link
        /// spans inside it respond to taps.
        /// </summary>
        private void ConfigurarLinkLGPD()
        {
            var presenter = new ConfigurarLGPDParaCadastroDeUsuarioPresenter(this);
            _textLGPD = FindViewById<TextView>(Resource.Id.textView_LinkLGPD);
            _textLGPD.TextFormatted = presenter.Executar();
            _textLGPD.MovementMethod = Android.Text.Method.LinkMovementMethod.Instance;
        }

        void AlterouCampoNomeUsuario(object sender, Android.Text.TextChangedEventArgs textChangedEventArgs)
        {
            _metricas.LogarEvento("iniciou_form_trial");
            _nomeUsuario.TextChanged -= AlterouCampoNomeUsuario;
        }

        /// <summary>
        /// Fields are checked in the order name, email, password, and only the first empty one gets
        /// an error. Once all are filled, orientation is locked, the button is disabled and the
        /// trimmed values become the DadosCadastro sent to the controller. The outcome comes back
        /// through ResultadoValidacaoCadastroConta.
        /// </summary>
        void BotaoCadastroClicado(object sender, EventArgs e)
        {
            _nomeInputLayout.Error = _emailInputLayout.Error = _senhaInputLayout.Error = null;
            _nomeInputLayout.ErrorEnabled = _emailInputLayout.ErrorEnabled = _senhaInputLayout.ErrorEnabled = false;

            if (string.IsNullOrWhiteSpace(_nomeUsuario.Text))
            {
                _nomeInputLayout.Error = "Informe um nome.";
                _nomeInputLayout.ErrorEnabled = true;

                return;
            }

            if (string.IsNullOrWhiteSpace(_email.Text))
            {
                _emailInputLayout.Error = "Informe um email.";
                _emailInputLayout.ErrorEnabled = true;

                return;
            }

            if (string.IsNullOrWhiteSpace(_senha.Text))
            {
                _senhaInputLayout.Error = "Informe uma senha.";
                _senhaInputLayout.ErrorEnabled = true;

                return;
            }

            this.BloquearOrientacao();
            LiberarBotoes(false);

            _dadosCadastro = new Core.Administrativo.CriarConta.DadosCadastro
            {
                Nome = _nomeUsuario.Text.Trim(),
                Email = _email.Text.Trim(),
                Senha = _senha.Text.Trim(),
            };

            TaskExceptions.TentarExecutar(_loginController.ValidarCadastro(_dadosCadastro, ResultadoValidacaoCadastroConta));
        }

        /// <summary>
        /// The generic result is cast with "as" to read its field errors. Each handled status
        /// re-enables the button, and orientation is released after the switch whatever the status;
        /// a status not listed leaves the button as it is.
        /// </summary>
        void ResultadoValidacaoCadastroConta(ResultadoSincronizacao result)
        {
            var resultado = result as Core.Sincronizacao.ResultadoValidacaoCadastroConta;

            switch (resultado.Status)
            {
                case StatusSincronizacao.ErroConexao:
                    this.MostrarMensagemErro(resultado.Mensagem);
                    LiberarBotoes(true);
                    break;
                // Sends the trimmed email and password to LoginUsuario with "emailExistente", so
                // that screen signs in by itself, and then closes this screen.
                case StatusSincronizacao.EmailExistente:
                    Intent intent;

                    intent = new Intent(this, typeof(LoginUsuario));
                    intent.PutExtra("email", _email.Text.Trim());
                    intent.PutExtra("senha", _senha.Text.Trim());
                    intent.PutExtra("emailExistente", true);
                    intent.PutExtra("PrimeiroLogin", _primeiroLogin);

                    StartActivity(intent);
                    LiberarBotoes(true);
                    Finish();

                    break;
                // Server errors are keyed "nome", "senha" and "email", and other keys are ignored.
                // Unlike the local checks, several fields can show errors at the same time.
                case StatusSincronizacao.ErroCadastroConta:
                    foreach (var key in resultado.Erros.Keys)
                    {
                        if (key.Equals("nome"))
                        {
                            _nomeInputLayout.Error = resultado.Erros[key];
                            _nomeInputLayout.ErrorEnabled = true;
                        }
                        if (key.Equals("senha"))
                        {
                            _senhaInputLayout.Error = resultado.Erros[key];
                            _senhaInputLayout.ErrorEnabled = true;
                        }
                        if (key.Equals("email"))
                        {
                            _emailInputLayout.Error = resultado.Erros[key];
                            _emailInputLayout.ErrorEnabled = true;
                        }
                    }
                    LiberarBotoes(true);
                    break;
                // Records the email as a metrics user property and logs the trial start before
                // opening PesquisaPerfil with the registration data as JSON; this screen stays
                // open.
                case StatusSincronizacao.Sucesso:
                    _metricas.DefinirUserProperties(email: _dadosCadastro.Email);
                    _metricas.LogarEventoInicioCadastroTrial();

                    Intent intentPesquisa = new Intent(this, typeof(PesquisaPerfil));
                    intentPesquisa.PutExtra("dadosCadastro", Newtonsoft.Json.JsonConvert.SerializeObject(_dadosCadastro));
                    StartActivity(intentPesquisa);
                    LiberarBotoes(true);

                    break;

            }

            this.LiberarOrientacao();
        }

        void LiberarBotoes(bool status)
        {
            // Toggles only the register button; the text fields stay editable throughout.
            _botaoCadastro.Enabled = status;
        }

        /// <summary>
        /// Only calls the base implementation; this activity adds nothing of its own to the saved
        /// state.
        /// </summary>
        protected override void OnSaveInstanceState(Bundle bundle)
        {
            base.OnSaveInstanceState(bundle);
        }
    }
}
