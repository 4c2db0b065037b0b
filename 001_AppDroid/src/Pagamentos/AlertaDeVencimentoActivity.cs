/*
 * Activity that warns how many days remain before the plan expires, shown inside the drawer layout
 * of DrawerActivity. OnCreate inflates the content into the drawer frame, switches to a
 * side-by-side layout on tablets or in landscape, wires the payment and chat buttons and looks up
 * the text views. It then runs the use case with the session's collaborator and passes itself as
 * the presenter. The use case calls back ApresentarAlertaDeVencimento with the day count. That
 * count stored in _diasParaOVencimento drives the banner image, titles, messages and colors.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using App.Droid.Menu;
using App.Droid.Utils;
using Core.Administrativo.AlertaDeVencimento;
using Core.Colaboradores;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using AndroidX.Core.Content;


namespace App.Droid.Pagamentos
{
    [Activity(ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation, Label = "")]
    public class AlertaDeVencimentoActivity : DrawerActivity, IExibirAlertaDeVencimentoPresenter
    {
        /// <summary>
        /// Day count from the last presenter callback; every display helper below reads it instead
        /// of taking a parameter.
        /// </summary>
        private int _diasParaOVencimento;
        private TextView _diasParaOVencimentoView;
        private TextView _tituloVencimentoView;
        private TextView _mensagemDeAvisoDeVencimentoView;

        public AlertaDeVencimentoActivity() : base(ViewStates.Gone)
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            InflarLayout();
            LayoutResponsivo();
            ConfigurarBotoes();

            _diasParaOVencimentoView = FindViewById<TextView>(Resource.Id.diasRestantesTextView);
            _tituloVencimentoView = FindViewById<TextView>(Resource.Id.tituloSeuPlanoVence);
            _mensagemDeAvisoDeVencimentoView = FindViewById<TextView>(Resource.Id.mensagemAvisoVencimento);

            // Must run after the text views above are found, because the presenter callback writes
            // straight into those fields and would hit null references if it fired earlier.
            MostrarAlertaDeVencimentoUsecaseFactory.Make(ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId),this).Executar();
        }

        private void InflarLayout()
        {
            // The layout is inflated with no parent, so only its rootAlerta RelativeLayout is
            // taken out and attached by hand to the drawer's FrameLayout.
            var root = ((LayoutInflater) GetSystemService(LayoutInflaterService)).Inflate(Resource.Layout.activity_alerta_de_vencimento, null).FindViewById<RelativeLayout>(Resource.Id.rootAlerta);
            FindViewById<FrameLayout>(Resource.Id.drawer).AddView(root);
        }

        private void LayoutResponsivo()
        {
            // A horizontal content layout is used on tablets or when rotated; otherwise the
            // orientation from the XML layout is kept.
            if (UtilsAndroid.EstaUsandoTablet(this) || AparelhoEstiverNaHorizontal())
                FindViewById<LinearLayout>(Resource.Id.conteudoLayout).Orientation = Orientation.Horizontal;
        }

        private bool AparelhoEstiverNaHorizontal()
        {
            // Only 90 and 270 degree rotations count as horizontal; 0 and 180 return false.
            if (WindowManager.DefaultDisplay.Rotation == SurfaceOrientation.Rotation90)
                return true;
            
            if (WindowManager.DefaultDisplay.Rotation == SurfaceOrientation.Rotation270)
                return true;

            return false;
        }

        private void ConfigurarBotoes()
        {
            FindViewById<Button>(Resource.Id.botaoEfetuarPagamento).Click += AbrirURLPlanosEPagamentos;
            FindViewById<TextView>(Resource.Id.chatZendesk).Click += AbrirChat;
        }

        private void AbrirChat(object sender, System.EventArgs e)
        {
            var intent = UtilsAndroid.CriarAberturaUrl("https://suporte.example/?chat");
            StartActivity(intent);
        }

        private async void AbrirURLPlanosEPagamentos(object sender, System.EventArgs e)
        {
            try
            {
                // The path is built from the company slug, for example slug "loja" gives
                // "/loja/efetuar_pagamento/", and ObterUrlDaAplicacao turns it into the full URL.
                var url = await ObterUrlDaAplicacao.ExecutarAsync("/" + Sessao.sessao.EmpresaLogada.Slug + "/efetuar_pagamento/");
                StartActivity(UtilsAndroid.CriarAberturaUrl(url));
            }
            catch (ActivityNotFoundException ex)
            {
                DevLogGateway.LogarErro(ex);
            }
        }

        void IExibirAlertaDeVencimentoPresenter.ApresentarAlertaDeVencimento(int dias)
        {
            // Stored first because AtualizarImagem, EscreverMensagens and AtualizarCores all read
            // the field rather than receive the value.
            _diasParaOVencimento = dias;

            AtualizarImagem();
            EscreverMensagens();
            AtualizarCores();
        }

        void IExibirAlertaDeVencimentoPresenter.EsconderAlertaDeVencimento()
        {
        }

        private void AtualizarImagem()
        {
            var imagemDoBanner = FindViewById<ImageView>(Resource.Id.imageView1);
            // The drawable is picked by name from the day count, for example 7 days gives
            // "ic_trial_7_big".
            var drawableName = $"ic_trial_{_diasParaOVencimento}_big";
            var drawable = ContextCompat.GetDrawable(this, Resources.GetIdentifier(drawableName, "drawable", PackageName));
            imagemDoBanner.Background = drawable;
        }

        private void EscreverMensagens()
        {
            _diasParaOVencimentoView.Text = _diasParaOVencimento.ToString();

            // Client companies get the contact-oriented title and message. Other companies get the
            // plan texts plus the trial layout changes.
            if (Sessao.sessao.EmpresaLogada.IsCliente)
            {
                EscreverTituloVencimento(Resource.String.title_seu_pagamento_venceu_entre_em_contato);
                EscreverMensagemDeAvisoDeVencimento(Resource.String.mensagem_aviso_vencimento_cliente);
            }
            else
            {
                EscreverTituloVencimento(Resource.String.title_seu_plano_venceu);
                EscreverMensagemDeAvisoDeVencimento(Resource.String.mensagem_aviso_vencimento);
                ConfigurarLayoutTrial();
            }
        }

        private void EscreverTituloVencimento(int stringIdentifier)
        {
            // Title priority: 0 days uses the caller's expired string, 1 day uses the due-today
            // string, and anything else formats the day count into the "vence em X dias" string,
            // for example 5.
            if (PlanoVenceu())
            {
                _tituloVencimentoView.Text = Resources.GetString(stringIdentifier);
                return;
            }

            if (FaltaSoUmDia())
            {
                _tituloVencimentoView.Text = Resources.GetString(Resource.String.seu_plano_vence_hoje);
                return;
            }

            _tituloVencimentoView.Text = string.Format(Resources.GetString(Resource.String.title_seu_plano_vence_em_X_dias), _diasParaOVencimento);
        }

        private void EscreverMensagemDeAvisoDeVencimento(int stringIdentifier)
        {
            // At 0 days the blocking warning replaces whichever message the caller passed in.
            if (PlanoVenceu())
            {
                _mensagemDeAvisoDeVencimentoView.Text = Resources.GetString(Resource.String.mensagem_aviso_bloqueio);
                return;
            }

            _mensagemDeAvisoDeVencimentoView.Text = Resources.GetString(stringIdentifier);
        }

        private bool PlanoVenceu()
        {
            return _diasParaOVencimento == 0;
        }

        private bool FaltaSoUmDia()
        {
            return _diasParaOVencimento == 1;
        }

        /// <summary>
        /// Only reached for non-client companies: it shows the trial notice, relabels the payment
        /// button and hides the chat link.
        /// </summary>
        private void ConfigurarLayoutTrial()
        {
            FindViewById(Resource.Id.textoSeuPlanoEhTrial).Visibility = ViewStates.Visible;
            FindViewById<Button>(Resource.Id.botaoEfetuarPagamento).Text = Resources.GetString(Resource.String.efetuar_pagamento);
            FindViewById<TextView>(Resource.Id.chatZendesk).Visibility = ViewStates.Gone;
        }

        private void AtualizarCores()
        {
            // The second check overrides the first, so 10 or more days keeps the base red, 6 to 9
            // gives the strong red, and 0 to 5 gives the strongest. For example, 7 days passes
            // only the first check, while 3 passes both and ends on the strongest.
            int cor = Resource.Color.vermelho_alerta;
            if (_diasParaOVencimento < 10)
                cor = Resource.Color.vermelho_alerta_forte;

            if (_diasParaOVencimento < 6)
                cor = Resource.Color.vermelho_alerta_fortissimo;

            _diasParaOVencimentoView.SetTextColor(ContextObterCor.ObterCor(this, cor));
            _tituloVencimentoView.SetTextColor(ContextObterCor.ObterCor(this, cor));
        }
    }
}
