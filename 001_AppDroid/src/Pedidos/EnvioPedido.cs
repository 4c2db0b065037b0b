/*
 * Android screen that sends an existing order by email. On setup it loads the order named by the
 * "PedidoID" intent extra and adds checkbox suggestions: the logged-in salesperson's address, the
 * client's and its non-deleted contacts' addresses, and the represented company's and its
 * non-deleted contacts' addresses. It also adds a free-text address field and prefills the
 * subject. The menu's save action checks that at least one address is chosen, disables itself and
 * hands the addresses, subject, message and signature to EdicaoPedidoController.EnviarPedidoEmail,
 * which answers through MostrarErro or Sucesso. Both callbacks release the orientation lock and
 * re-enable the button, and a result listing undelivered addresses keeps the screen open instead
 * of finishing it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using Android.Widget;
using App.Droid.Pedidos.Presenter;
using App.Droid.Utils;
using AndroidX.AppCompat.App;
using Core.Clientes;
using Core.Colaboradores;
using Core.Contatos;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao.Interfaces;
using Core.Pedidos;
using Core.Representadas;
using Core.Sincronizacao;

namespace App.Droid.Pedidos
{
    /// <summary>
    /// These configuration changes do not recreate the activity, so _pedido and the checkboxes
    /// added at runtime survive rotation and keyboard changes.
    /// </summary>
    [Activity(Label = "Enviar Email", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class EnvioPedido : EdicaoActivity<Pedido>
    {
        /// <summary>
        /// Reloaded from the database in MostrarErro after a failed send, so the presenters it is
        /// passed to see the order's current state.
        /// </summary>
        private Pedido _pedido;
        /// <summary>
        /// Pairs each suggestion checkbox with its Email. BuscarEmailsEnvio reads the checked ones,
        /// and MostrarResultadoEnvio unchecks the delivered ones. The same address from two sources
        /// gets two entries.
        /// </summary>
        private List<KeyValuePair<CheckBox, Email>> _checkboxSugestoes;
        /// <summary>
        /// List handed to AdicionarCampo for the free-text address input. Its trimmed, non-blank
        /// texts join the recipient list.
        /// </summary>
        private List<EditText> _camposEmails;
        private EditText _assuntoEmail;
        private EditText _mensagemEmail;
        /// <summary>
        /// Captured in OnCreateOptionsMenu and toggled to block a second send while one is pending.
        /// </summary>
        private IMenuItem _botaoEnviar;
        /// <summary>
        /// Holds the "produtos_sem_estoque" part of a stock-block result. It is returned to the
        /// caller in OnBackPressed and stays null if no such block occurred.
        /// </summary>
        private string _retornoJsonEstoqueProduto;

        protected override int BuscarLayout() => Resource.Layout.emailLayout;

        protected override void ConfigurarCampos()
        {
            // The ID defaults to 0 when the extra is absent. The lines below read _pedido's fields
            // directly.
            _pedido = Pedido.BuscarPedidoPorID(Intent.GetIntExtra("PedidoID", 0));
            // Either lookup may yield null. The suggestion methods then skip that source, and
            // DefinirAssuntoDoEmail falls back to names stored on the order.
            var cliente = MobileBD.bd.GetItem<Cliente>(_pedido.ClienteID);
            var representada = MobileBD.bd.GetItem<Representada>(_pedido.RepresentadaID);

            _assuntoEmail = FindViewById<EditText>(Resource.Id.emailAssunto);
            _mensagemEmail = FindViewById<EditText>(Resource.Id.emailMensagem);

            _camposEmails = new List<EditText>();
            // Must exist before the Adicionar* calls below, because AdicionarEmailComoSugestao
            // appends to it.
            _checkboxSugestoes = new List<KeyValuePair<CheckBox, Email>>();

            AdicionarMensagemQuandoPedidoOffline();
            // Called before the client suggestions so the salesperson's checkbox is first in the
            // shared emailPainelSugestoes panel. The represented company's addresses go to a
            // separate panel.
            AdicionarEmailDoColaboradorComoSugestao();
            AdicionarEmailsDoClienteComoSugestao(cliente);
            AdicionarEmailsDaRepresentadaComoSugestao(representada);

            DefinirAssuntoDoEmail(cliente, representada);
            AdicionarPainelParaOutrosEmails();
        }

        private void AdicionarMensagemQuandoPedidoOffline()
        {
            var mensagem = FindViewById<TextView>(Resource.Id.pedido_nao_enviado);

            // The warning is shown only while the order is not online.
            mensagem.Visibility = _pedido.IsOnline ? ViewStates.Gone : ViewStates.Visible;
            // The order's string form fills the first placeholder of the email_aviso resource.
            mensagem.Text = string.Format(Resources.GetString(Resource.String.email_aviso), _pedido);
        }

        /// <summary>
        /// O comportamento adotado é: se o pedido ainda não foi enviado ao servidor e nunca foi enviado,
        /// marcamos por padrão o email do colaborador como sugestão. Se o usuário estiver em rede e clicar em "Enviar email",
        /// o app tenta enviar ao servidor, pois o pedido pode não ter sido enviado por outro motivo. Caso conseguamos enviar o pedido,
        /// mas ele já tiver uma onlineID, não marcamos o email como sugestão, pois entendemos que o pedido já foi enviado ao servidor e o usuário quer
        /// mandar apenas o email, as outras vezes que o pedido for enviado ele receberá o email do colaborador também.
        /// </summary>
        private void AdicionarEmailDoColaboradorComoSugestao()
        {
            var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
            var linearLayout = FindViewById<LinearLayout>(Resource.Id.emailPainelSugestoes);
            // Wrapped as an Email so the salesperson goes through the same checkbox path and is
            // tracked in _checkboxSugestoes.
            var email = new Email { Email_ = colaborador.Email };
            var checkBox = AdicionarEmailComoSugestao(linearLayout, email);
            // The salesperson's address is pre-checked only when the order has no OnlineID yet. In
            // every other case it is offered unchecked.
            if (_pedido.OnlineID == 0)
            {
                checkBox.Checked = true;
            }
        }

        /// <summary>Adiciona emails do cliente como sugestões de envio.</summary>
        /// <param name="cliente">Cliente do pedido.</param>
        private void AdicionarEmailsDoClienteComoSugestao(Cliente cliente)
        {
            if (cliente == null)
                return;

            var emails = new List<Email>();
            var painelSugestoesCliente = FindViewById<LinearLayout>(Resource.Id.emailPainelSugestoes);

            // Order of checkboxes: the client's own addresses first, then each non-deleted
            // contact's addresses in contact order. Example: one client address plus a deleted
            // contact with two and an active contact with one gives two checkboxes.
            emails.AddRange(cliente.Emails);

            cliente.Contatos
                   .Where(c => !c.Excluido)
                   .ToList()
                   .ForEach(c => emails.AddRange(c.Emails));

            // No de-duplication, so a repeated address appears once per occurrence.
            emails.ForEach(email => AdicionarEmailComoSugestao(painelSugestoesCliente, email));
        }

        /// <summary>Adiciona emails da representada como sugestões de envio.</summary>
        /// <param name="representada">Representada do pedido.</param>
        private void AdicionarEmailsDaRepresentadaComoSugestao(Representada representada)
        {
            if (representada == null)
                return;

            var emails = new List<Email>();
            var painelSugestoesRepresentada = FindViewById<LinearLayout>(Resource.Id.emailPainelSugestoesRepresentada);

            // Same gathering as for the client: own addresses, then addresses of contacts not
            // marked Excluido.
            emails.AddRange(representada.Emails);

            representada.Contatos
                   .Where(c => !c.Excluido)
                   .ToList()
                   .ForEach(c => emails.AddRange(c.Emails));

            emails.ForEach(email => AdicionarEmailComoSugestao(painelSugestoesRepresentada, email));
        }

        /// <summary>Exibe o email passado mostrando um CheckBox para habilitar o envio.</summary>
        /// <param name="painel">Painel para ser exibido.</param>
        /// <param name="email">Email a ser exibido.</param>
        /// <returns>CheckBox adicionado.</returns>
        private CheckBox AdicionarEmailComoSugestao(LinearLayout painel, Email email)
        {
            var checkBox = GerarCheckBoxSugestao(email);
            // Registered in the list before being shown, so every visible suggestion can be read
            // back when sending.
            _checkboxSugestoes.Add(new KeyValuePair<CheckBox, Email>(checkBox, email));
            painel.AddView(checkBox);
            return checkBox;
        }

        /// <summary>Gera um CheckBox para o email passado.</summary>
        /// <param name="email">Email a ser gerado.</param>
        /// <returns>CheckBox com o email.</returns>
        private CheckBox GerarCheckBoxSugestao(Email email)
        {
            var layout = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.WrapContent);
            // Full-width, labelled with the raw address and unchecked unless the caller checks it.
            return new CheckBox(this) { LayoutParameters = layout, Text = email.Email_ };
        }

        private void DefinirAssuntoDoEmail(Cliente cliente, Representada representada)
        {
            // Example: with the client record missing, the subject uses _pedido.ClienteRazaoSocial
            // in its middle part.
            string clienteRazaoSocialSimplificada = cliente?.ToString() ?? _pedido.ClienteRazaoSocial;
            string representadaRazaoSocialSimplificada = representada?.ToString() ?? _pedido.RepresentadaRazaoSocial;

            _assuntoEmail.Text = string.Format(
                "{0} - {1} - {2}",
                _pedido,
                clienteRazaoSocialSimplificada,
                representadaRazaoSocialSimplificada
            );
        }

        /// <summary>Adiciona um painel para inserir outros emails.</summary>
        private void AdicionarPainelParaOutrosEmails()
        {
            var painel = FindViewById<LinearLayout>(Resource.Id.emailPainelCampos);

            // A single empty field of type Email with a ValidacaoEmail rule attached.
            AdicionarCampo(painel, _camposEmails, Resource.String.email, TipoCampo.Email, string.Empty, new IValidacaoCampo[] { new ValidacaoEmail() });
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.form, menu);
            // The form menu's save item serves as the send button.
            _botaoEnviar = menu.FindItem(Resource.Id.action_salvar);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            // The base handler still runs after the send is started.
            if (item.ItemId == Resource.Id.action_salvar)
                EnviarEmail();

            return base.OnOptionsItemSelected(item);
        }

        /// <summary>Envia o email.</summary>
        private void EnviarEmail()
        {
            // Orientation stays locked from validation until the send's result arrives. MostrarErro also
            // releases it when the result reports an error.
            this.BloquearOrientacao();

            // ValidarDados shows its own message when it fails.
            if (ValidarDados())
            {
                // Re-enabled by MostrarErro or Sucesso once the controller reports back.
                _botaoEnviar.SetEnabled(false);
                var emails = BuscarEmailsEnvio();
                var assunto = _assuntoEmail.Text.Trim();
                var mensagem = _mensagemEmail.Text.Trim();
                var colaborador = ColaboradorGatewaySQLiteFactory.Make().BuscarPorId(Sessao.sessao.ColaboradorId);
                // A missing signature becomes an empty string, so the trimmed value is never null.
                var assinatura = (colaborador.AssinaturaEmail ?? string.Empty).Trim();

                // Only the device context, the order and the error logger are supplied, as
                // EnviarPedidoEmail needs. The returned task runs through
                // TaskExceptions.TentarExecutar, and the two callbacks receive the outcome.
                TaskExceptions.TentarExecutar(new EdicaoPedidoController(
                                                  new AndroidDeviceContext(this),
                                                  _pedido,
                                                  null,
                                                  null,
                                                  null,
                                                  null,
                                                  null,
                                                  DevLogGateway.LogarErro
                                              ).EnviarPedidoEmail(emails, assunto, mensagem, assinatura, MostrarErro, Sucesso));
            }
            else
            {
                // Nothing is pending after a validation failure, so the lock and the button are
                // released at once.
                this.LiberarOrientacao();
                _botaoEnviar.SetEnabled(true);
            }
        }

        /// <summary>Mostra o erro retornado pela sincronização.</summary>
        /// <param name="resultado">Resultado da sincronização.</param>
        private void MostrarErro(ResultadoSincronizacao resultado)
        {
            this.LiberarOrientacao();

            _pedido = Pedido.BuscarPedidoPorID(_pedido.ID);
            switch (resultado.Status)
            {
                case StatusSincronizacao.EnvioDeEmailComErro:
                    // Only this status carries per-address delivery results, which
                    // MostrarResultadoEnvio uses to keep just the failed addresses selected.
                    MostrarResultadoEnvio(resultado as ResultadoEnvioEmail);
                    break;
                case StatusSincronizacao.ErroLogin:
                    // A login error leads to the password-update flow. Lost access and a blocked
                    // collaborator below use the same presenter with other messages.
                    var atualizarSenhaPresenter = new NavegarParaTelaDeLoginPresenter(this);
                    atualizarSenhaPresenter.SolicitarAtualizacaoDaSenha();
                    break;
                case StatusSincronizacao.PerdeuAcesso:
                    var telaLoginPresenter = new NavegarParaTelaDeLoginPresenter(this);
                    telaLoginPresenter.InformarPerdaDeAcesso();
                    break;
                case StatusSincronizacao.BloqueioDeVendasSemEstoque:
                    ExibirResultadoBloqueioDeVendaSemEstoque(resultado);
                    break;
                case StatusSincronizacao.SaldoFlexInsuficiente:
                    var saldoInsuficientePresenter = new ExibirResultadoSaldoFlexInsuficientePresenter(this, SupportFragmentManager);
                    saldoInsuficientePresenter.Executar(resultado as ResultadoSaldoFlexInsuficiente, _pedido);
                    break;
                case StatusSincronizacao.ColaboradorBloqueado:
                    var presenterTelaLogin= new NavegarParaTelaDeLoginPresenter(this);
                    presenterTelaLogin.InformarColaboradorBloqueado(resultado.Mensagem);
                    break;
                case StatusSincronizacao.PedidoClienteBloqueado:
                    DialogUtil.ExibirDialogComBotaoFechar(this, "Cliente bloqueado", "Não foi possível enviar o pedido pois o cliente está bloqueado.");
                    break;
                case StatusSincronizacao.LimiteCreditoIndisponivel:
                    DialogUtil.ExibirDialogComBotaoFechar(this, "Limite de crédito excedido", resultado.Mensagem);
                    break;
                default:
                    MostrarMensagemErro(resultado.Mensagem);
                    break;
            }
            // Runs after every status, including those that navigate to the login screen.
            _botaoEnviar.SetEnabled(true);
        }

        private void ExibirResultadoBloqueioDeVendaSemEstoque(ResultadoSincronizacao resultado)
        {
            try
            {
                // A direct cast: a result of another type throws and lands in the catch below,
                // which logs it and shows a generic stock message.
                var resultadoEnvioRegistro = (ResultadoEnvioRegistro)resultado;
                // When the lookup yields null there is no product list, and the plain error
                // message at the end of the try block is shown instead.
                _retornoJsonEstoqueProduto = resultadoEnvioRegistro.JsonRetorno["produtos_sem_estoque"]?.ToString();

                if (_retornoJsonEstoqueProduto != null)
                {
                    // The dialog body comes from LayoutMensagemBloqueioEstoque. The JSON stays in
                    // the field for OnBackPressed.
                    TaskExceptions.TentarExecutar(AlertViewFactory.Make().ExibirMensagem(
                        "Bloqueio de estoque", string.Empty, "Ok", null, LayoutMensagemBloqueioEstoque.Criar(this, resultado.Mensagem)));
                    return;
                }
                MostrarMensagemErro(resultado.Mensagem, "Não é possível enviar o pedido por e-mail");
            }
            catch (Exception exception)
            {
                // The original exception is wrapped with the screen's name before logging, so the
                // log shows where the display failed.
                DevLogGateway.LogarErro(new Core.Infraestrutura.Exceptions.FalhaInesperadaException(
                    $"Falha ao exibir o resultado do bloqueio de venda sem estoque. Tela: {nameof(EnvioPedido)}", exception));

                MostrarMensagemErro(
                    "Não foi possível enviar o pedido pois há produtos com estoque zero ou negativo.", "Bloqueio de estoque");
            }
        }

        /// <summary>Finaliza o processo de envio do email.</summary>
        /// <param name="resultado">Resultado do envio do email.</param>
        private void Sucesso(ResultadoEnvioEmail resultado)
        {
            this.LiberarOrientacao();
            _botaoEnviar.SetEnabled(true);
            // Success still goes through MostrarResultadoEnvio, so a partial delivery keeps the
            // screen open with the failed addresses selected.
            MostrarResultadoEnvio(resultado);
        }

        protected override bool ValidarDados()
        {
            // Checked before the base validation, so an empty recipient list stops the send
            // without running the field rules.
            if (BuscarEmailsEnvio().Count == 0)
            {
                MostrarMensagemErro(Resources.GetString(Resource.String.email_nenhum_email_selecionado));
                return false;
            }
            return base.ValidarDados();
        }

        /// <summary>Busca os emails que devem ser enviados.</summary>
        /// <returns>Lista de emails.</returns>
        private List<string> BuscarEmailsEnvio()
        {
            var emails = _checkboxSugestoes
                         .Where(c => c.Key.Checked)
                         .Select(c => c.Value.Email_)
                         .ToList();

            emails.AddRange(_camposEmails.Select(c => c.Text.Trim()).Where(c => !string.IsNullOrWhiteSpace(c)));

            return emails;
        }

        private void MostrarResultadoEnvio(ResultadoEnvioEmail resultadoEnvioEmail)
        {
            // Example: sent to x and y, only y failed. The x checkbox is unchecked, and y stays
            // selected so a resend targets just y.
            if (resultadoEnvioEmail.EmailsNaoEnviados.Count > 0)
            {
                // Field text is trimmed before comparison, matching how BuscarEmailsEnvio built
                // the recipient list.
                foreach (var campo in _camposEmails.Where(c => !resultadoEnvioEmail.EmailsNaoEnviados.Contains(c.Text.Trim())))
                    campo.Text = string.Empty;

                foreach (var checkBox in _checkboxSugestoes.Where(c => !resultadoEnvioEmail.EmailsNaoEnviados.Contains(c.Value.Email_)))
                    checkBox.Key.Checked = false;

                MostrarMensagemErro(Resources.GetString(Resource.String.email_erro_envio));
            }
            else
            {
                // Full delivery closes the screen with Ok and no data.
                SetResult(Result.Ok);
                Finish();
            }
        }

        public override void OnBackPressed()
        {
            var resultado = new Intent();

            // The extra is null unless a stock block supplied a product list.
            resultado.PutExtra("RetornoProdutosBloqueadosPorEstoque", _retornoJsonEstoqueProduto);

            SetResult(Result.Ok, resultado);
            // Finish and SetResult come before the base handler, so the caller receives the stock
            // data along with the Ok result.
            Finish();
            base.OnBackPressed();
        }

        /// <summary>
        /// These base-form hooks are no-ops: this screen neither loads nor saves the order through
        /// the edit flow, and deletion is refused.
        /// </summary>
        protected override void CarregarDados(Pedido pedido) { }

        protected override void SalvarRegistro(Pedido pedido) { }

        protected override bool PermiteExcluir(Pedido pedido) => false;

        protected override void ExcluirRegistro(Pedido pedido) { }
    }
}
