/*
 * Builds one checkbox per e-mail from the intent. The create button only checks that something is
 * selected, then hands the asynchronous request to TaskExceptions.TentarExecutar.
 * RetornarEmailsSelecionados sends the checked addresses and the customer id to
 * ClienteAcessoB2BGatewayAPI and moves the screen through three states. While waiting, the button
 * is disabled and the progress bar shown. On failure, the button is enabled again. When done, the
 * button is hidden, the boxes are locked and the result panel is filled. The WhatsApp button sends
 * the message stored in _mensagemWhatsapp during that last state.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using Core.Clientes;
using Core.Clientes.B2B;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;

namespace App.Droid.Clientes
{
    /// <summary>
    /// Creates the customer's access to the B2B e-commerce for the e-mails that still lack it
    /// (handed in through LISTA_EMAILS). On success the domain and password are shown and can be
    /// sent to the customer by WhatsApp.
    /// </summary>
    [Activity(Label = "Acesso E-commerce B2B")]
    public class ClienteAcessoB2B : AppCompatActivity, IAcessoB2BEmailsSelecionadosListener
    {
        /// <summary>
        /// Intent extra keys callers use to pass the customer id (an int) and the e-mails (a string
        /// array list).
        /// </summary>
        public const string CLIENTE_ID = "ClienteID";
        public const string LISTA_EMAILS = "ListaEmails";

        /// <summary>
        /// Read once in OnCreate. A missing extra gives 0, and that value is passed to the gateway
        /// unchanged.
        /// </summary>
        private int _clienteId;
        /// <summary>
        /// Kept in the order of the intent list. Each box's Text is the exact e-mail sent to the
        /// server, so the label must stay the plain address.
        /// </summary>
        private readonly List<CheckBox> _emails = new List<CheckBox>();
        private ProgressBar _progresso;
        private Button _botaoCriarAcesso;
        private LinearLayout _resultado;
        private TextView _textoDominio;
        private TextView _textoSenha;
        private Button _botaoEnviarWhatsapp;
        /// <summary>
        /// Set only after a successful creation, from the password, the domain and the logged-in
        /// company name.
        /// </summary>
        private string _mensagemWhatsapp;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_cliente_acesso_b2b);
            SetSupportActionBar(FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar));

            _clienteId = Intent.GetIntExtra(CLIENTE_ID, 0);

            // Every e-mail without access starts checked.
            var listaEmails = FindViewById<LinearLayout>(Resource.Id.listaEmailsAcessoB2B);
            // A missing extra counts as an empty list. No checkbox is added, so every tap on the
            // create button ends in the selection warning.
            foreach (var email in Intent.GetStringArrayListExtra(LISTA_EMAILS) ?? new List<string>())
            {
                var checkBox = new CheckBox(this) { Text = email, Checked = true };
                listaEmails.AddView(checkBox);
                _emails.Add(checkBox);
            }

            _progresso = FindViewById<ProgressBar>(Resource.Id.progressoAcessoB2B);
            _botaoCriarAcesso = FindViewById<Button>(Resource.Id.botaoCriarAcessoB2B);
            _resultado = FindViewById<LinearLayout>(Resource.Id.resultadoAcessoB2B);
            _textoDominio = FindViewById<TextView>(Resource.Id.textoDominioB2B);
            _textoSenha = FindViewById<TextView>(Resource.Id.textoSenhaB2B);
            _botaoEnviarWhatsapp = FindViewById<Button>(Resource.Id.botaoEnviarWhatsappB2B);

            _botaoCriarAcesso.Click += BotaoCriarAcessoClicado;
            _botaoEnviarWhatsapp.Click += (sender, e) => EnviarPorWhatsapp();
        }

        private void BotaoCriarAcessoClicado(object sender, EventArgs e)
        {
            // Example: three boxes with the second unchecked give a list of the first and third
            // addresses, in screen order.
            var selecionados = _emails.Where(c => c.Checked).Select(c => c.Text).ToList();
            if (!selecionados.Any())
            {
                Toast.MakeText(this, "Selecione ao menos um e-mail", ToastLength.Short).Show();
                return;
            }

            TaskExceptions.TentarExecutar(RetornarEmailsSelecionados(selecionados));
        }

        public async Task RetornarEmailsSelecionados(List<string> email)
        {
            // Disabling the button before the await keeps a second tap from starting another
            // request while this one runs.
            _botaoCriarAcesso.Enabled = false;
            _progresso.Visibility = ViewStates.Visible;

            var acesso = await new ClienteAcessoB2BGatewayAPI().CriarSenhaAcessoB2BNoServidorAsync(_clienteId, email);

            _progresso.Visibility = ViewStates.Gone;

            // Any status other than Sucesso re-enables the button and leaves the checkboxes
            // editable, so the user can change the selection and retry.
            if (acesso.Status != StatusAcessoB2B.Sucesso)
            {
                _botaoCriarAcesso.Enabled = true;
                Toast.MakeText(this, "Não foi possível criar o acesso. Verifique sua conexão e tente novamente.", ToastLength.Long).Show();
                return;
            }

            // After success the button is hidden and the boxes are disabled, so this screen cannot
            // send a second request.
            _botaoCriarAcesso.Visibility = ViewStates.Gone;
            foreach (var checkBox in _emails)
            {
                checkBox.Enabled = false;
            }

            _textoDominio.Text = $"Acesse em: {acesso.DominioB2B}";
            _textoSenha.Text = $"Senha: {acesso.Senha}";
            _mensagemWhatsapp = MensagemWhatsappSenhaB2BPresenter.CriarMensagem(acesso.Senha, acesso.DominioB2B, Sessao.sessao.EmpresaLogada.NomeEmpresa);
            _resultado.Visibility = ViewStates.Visible;
        }

        private void EnviarPorWhatsapp()
        {
            try
            {
                // Limiting the intent to the WhatsApp package means a device without it has no
                // activity to answer. StartActivity then throws ActivityNotFoundException, which
                // the catch below turns into a toast.
                var sendIntent = new Intent(Intent.ActionSend);
                sendIntent.SetType("text/plain");
                sendIntent.SetPackage("com.whatsapp");
                sendIntent.PutExtra(Intent.ExtraText, _mensagemWhatsapp);
                StartActivity(sendIntent);
            }
            catch (ActivityNotFoundException)
            {
                Toast.MakeText(this, "WhatsApp não está instalado", ToastLength.Short).Show();
            }
        }
    }
}
