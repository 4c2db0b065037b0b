/*
 * Lets the seller apply several discounts or several surcharges at once to one order, either
 * adding them to what exists or replacing it. Loading runs in a fixed order: the order is read by
 * its "RegistroID" extra, the edit view model is built from it, the order model and its validation
 * use case are prepared, and then permissions decide which tab and toggles appear. Each tab keeps
 * a growing list of decimal fields. On save, the filled values are applied to the original model,
 * validated, written back onto the order and saved, and the screen closes.
 */
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.App;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.Administrativo.RecursosBeta;
using Core.CasasDecimais;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.DescontosEAcrescimosEmLote;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.UseCases;
using Core.Pedidos.Modelo.Validacoes;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace App.Droid.Pedidos.DescontosEAcrescimosEmLote
{
    [Activity(Label = "DescontosEAcrescimosEmLoteActivity")]
    public class DescontosEAcrescimosEmLoteActivity : AppCompatActivity
    {
        private const string TextoDeDescontos = "Descontos";
        private const string TextoDeAcrescimos = "Acréscimos";

        /// <summary>
        /// Built from _pedido; it holds whether the seller may edit discounts and surcharges.
        /// </summary>
        private EdicaoDeDescontosEAcrescimosDoPedidoViewModel _viewModel;

        private RadioGroup _grupoAdicionarSubstituirAcrescimo;
        private RadioGroup _grupoAdicionarSubstituirDesconto;
        private TextView _mensagemAdicionandoOuSubstituindoAcrescimo;
        private TextView _mensagemAdicionandoOuSubstituindoDesconto;
        /// <summary>
        /// True while the surcharge tab is shown; it decides which panel, label, radio group and
        /// value sign are used.
        /// </summary>
        private bool EstaNaAbaDeAcrescimo { get; set; }
        private LinearLayout _painelDescontos;
        private LinearLayout _painelAcrescimos;
        private View _acrescimosView;
        private View _descontosView;
        private Pedido _pedido;
        /// <summary>
        /// Model of the order as loaded; save derives the changed model from it, and it is only
        /// assigned in IniciarModeloPedido.
        /// </summary>
        private ModeloPedido _modeloPedidoOriginal;
        private ModeloPedidoValidacoesUseCase _modeloPedidoValidacoesUseCase;
        /// <summary>
        /// Fields of the visible tab only; it is cleared whenever the tab changes.
        /// </summary>
        private readonly List<EditText> _listaDescontosOuAcrescimos = new List<EditText>();

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            SetContentView(Resource.Layout.DescontosEAcrescimosEmLote);

            // The toolbar and view references must exist before loading, because the loading steps
            // show tabs and attach handlers to these views.
            ConfigurarToolbar();
            ObterViewsDaTela();

            // Loading runs as a task passed to TaskExceptions.TentarExecutar, so OnCreate returns
            // before the data is ready.
            TaskExceptions.TentarExecutar(CarregarDados());
        }

        private async Task CarregarDados()
        {
            // The order comes first because both the view model and the model use case need it;
            // the screen is filled only once permissions can be checked.
            await ObterPedido();
            InstanciarViewModel();
            await IniciarModeloPedido();
            await CarregaTela();
        }

        private async Task ExibirMensagemDeErroEVoltarParaOPedido()
        {
            await AlertViewFactory.Make().ExibirMensagem("Atenção", "A operação não pode ser realizada. Por favor, tente novamente.", "OK");
            Finish();
        }

        private async Task ObterPedido()
        {
            // Intent may be null, so the id is nullable; GetValueOrDefault turns a missing intent
            // into 0.
            var id = Intent?.GetIntExtra("RegistroID", 0);
            try
            {
                _pedido = PedidoService.ObterPedido(id.GetValueOrDefault());
            }
            catch (Exception ex)
            {
                // On failure, the alert is shown and the activity is finished, and only then are
                // the error and the requested id logged.
                await ExibirMensagemDeErroEVoltarParaOPedido();
                DevLogGateway.LogarErro(ex, new Dictionary<string, string>
                {
                    {
                        "Erro", "Erro ao obter o pedido por id na tela DescontosEAcrescimosEmLoteActivity."
                    },
                    {
                        "PedidoId", $"RegistroID com ID: {id}."
                    }
                });
            }
        }
        private void InstanciarViewModel()
        {
            _viewModel = new EdicaoDeDescontosEAcrescimosDoPedidoViewModel(_pedido);
        }
        private async Task IniciarModeloPedido()
        {
            // Model building runs inside AppTask.Run; the two beta-feature checks are passed to a
            // use case made for the logged-in company.
            await AppTask.Run(() =>
            {
                var temAcessoConfiguracao = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
                var temAcessoAoRecursoCasasDecimais = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();
                var iniciarModeloCarrinhoUseCase = IniciarModeloPedidoUseCaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);

                _modeloPedidoOriginal = iniciarModeloCarrinhoUseCase.Executar(
                    _pedido.ID,
                    temAcessoConfiguracao,
                    temAcessoAoRecursoCasasDecimais);

                // The validation use case is built over the original model and is used later by
                // ValidarPedido.
                _modeloPedidoValidacoesUseCase = new ModeloPedidoValidacoesUseCase(_modeloPedidoOriginal);
            });
        }
        private async Task CarregaTela()
        {
            // Both permission checks finish before any tab or toggle is built, because the steps
            // below read their results.
            await _viewModel.VerificarSeVendedorPodeEditarDescontos();
            await _viewModel.VerificarSeVendedorPodeEditarAcrescimo();

            CarregarViewPadraoDeDescontosOuAcrescimos();
            CarregarBotoesDeSelecionarDescontosOuAcrescimos();
            AdicionarEventosDeAdicionarOuSubstituir();
        }

        private void CarregarViewPadraoDeDescontosOuAcrescimos()
        {
            // Discounts open by default when allowed; otherwise the surcharge tab is shown. The
            // null sender and args reuse the toggle handlers as plain calls.
            if (_viewModel.VendedorPodeEditarDescontos)
                AoAlterarViewParaDescontosDoVendedor(null, null);
            else
                AoAlterarViewParaAcrescimosDoVendedor(null, null);
        }

        private void AoAlterarViewParaDescontosDoVendedor(object sender, EventArgs e)
        {
            OcultarView(_acrescimosView);
            ExibirView(_descontosView);
            // Same order as the surcharge handler: clear the tab being left, set the flag, then
            // add one empty field.
            LimparCampos();
            EstaNaAbaDeAcrescimo = false;
            CriarCampo();
        }

        private void AoAlterarViewParaAcrescimosDoVendedor(object sender, EventArgs e)
        {
            OcultarView(_descontosView);
            ExibirView(_acrescimosView);
            // LimparCampos runs before EstaNaAbaDeAcrescimo is set, so it clears the panel of the
            // tab being left. For example, going from discounts to surcharges empties the discount
            // panel and the shared list, and CriarCampo then adds one empty surcharge field.
            LimparCampos();
            EstaNaAbaDeAcrescimo = true;
            CriarCampo();
        }

        private void CarregarBotoesDeSelecionarDescontosOuAcrescimos()
        {
            // The toggles are added only when the seller may edit both kinds; with a single
            // permission, the default tab stays without a switch.
            if (!_viewModel.VendedorPodeEditarAcrescimos || !_viewModel.VendedorPodeEditarDescontos)
                return;

            AdicionarBotoesQuandoVendedorPodeEditarDescontosEAcrescimos();
        }

        private void AdicionarEventosDeAdicionarOuSubstituir()
        {
            // Removing before adding keeps a handler from being attached twice if this runs again.
            _grupoAdicionarSubstituirAcrescimo.CheckedChange -= GrupoAdicionarSubstituirAcrescimoClicado;
            _grupoAdicionarSubstituirAcrescimo.CheckedChange += GrupoAdicionarSubstituirAcrescimoClicado;

            _grupoAdicionarSubstituirDesconto.CheckedChange -= GrupoAdicionarSubstituirDescontoClicado;
            _grupoAdicionarSubstituirDesconto.CheckedChange += GrupoAdicionarSubstituirDescontoClicado;
        }

        private void GrupoAdicionarSubstituirAcrescimoClicado(object sender, EventArgs e)
        {
            // The message under the radio group follows the chosen mode of the surcharge tab.
            if (EstaSubstituindo)
                AtribuirMensagemDeSubstituindoAcrescimos();
            else
                AtribuirMensagemDeAdicionandoAcrescimo();
        }

        private void GrupoAdicionarSubstituirDescontoClicado(object sender, EventArgs e)
        {
            if (EstaSubstituindo)
                AtribuirMensagemDeSubstituindoDescontos();
            else
                AtribuirMensagemDeAdicionandoDescontos();
        }

        /// <summary>
        /// Reads the radio group of the visible tab; each tab has its own id for the replace
        /// option.
        /// </summary>
        private bool EstaSubstituindo
        {
            get
            {
                if (EstaNaAbaDeAcrescimo)
                    return _grupoAdicionarSubstituirAcrescimo.CheckedRadioButtonId == Resource.Id.segundaOpcaoRadioButton;
                else
                    return _grupoAdicionarSubstituirDesconto.CheckedRadioButtonId == Resource.Id.radio_substituir_desconto;
            }
        }
        private bool EstaAdicionando
        {
            get
            {
                // Anything other than the replace option counts as adding, including no selection,
                // where CheckedRadioButtonId is -1.
                return !EstaSubstituindo;
            }
        }

        private void AtribuirMensagemDeSubstituindoAcrescimos() =>
            _mensagemAdicionandoOuSubstituindoAcrescimo.Text = this.ObterStringDoResource(Resource.String.substituir_acrescimo_por_pedido);

        private void AtribuirMensagemDeAdicionandoAcrescimo() =>
            _mensagemAdicionandoOuSubstituindoAcrescimo.Text = this.ObterStringDoResource(Resource.String.acrescimos_por_pedido);

        private void AtribuirMensagemDeSubstituindoDescontos() =>
            _mensagemAdicionandoOuSubstituindoDesconto.Text = this.ObterStringDoResource(Resource.String.substituir_descontos_por_pedido);

        private void AtribuirMensagemDeAdicionandoDescontos() =>
            _mensagemAdicionandoOuSubstituindoDesconto.Text = this.ObterStringDoResource(Resource.String.descontos_por_pedido);

        private void AdicionarBotoesQuandoVendedorPodeEditarDescontosEAcrescimos()
        {
            // Both toggles go into one area, with discounts added first.
            var toggleButtons = FindViewById<CustomToggleButtonsArea>(Resource.Id.customToggleButtonsArea);
            AdicionarToggleDeDescontos(toggleButtons);
            AdicionarToggleDeAcrescimos(toggleButtons);
        }

        private void AdicionarToggleDeDescontos(CustomToggleButtonsArea toggleButtons)
        {
            toggleButtons.AdicionarBotao(TextoDeDescontos, AoAlterarViewParaDescontosDoVendedor, true);
        }

        private void AdicionarToggleDeAcrescimos(CustomToggleButtonsArea toggleButtons)
        {
            toggleButtons.AdicionarBotao(TextoDeAcrescimos, AoAlterarViewParaAcrescimosDoVendedor, false);
        }

        private void CriarCampo()
        {
            // Panel and label follow the current tab, so the tab handlers set the flag before
            // calling this.
            var painel = EstaNaAbaDeAcrescimo ? _painelAcrescimos : _painelDescontos;
            var label = EstaNaAbaDeAcrescimo ? this.ObterStringDoResource(Resource.String.acrescimo) : this.ObterStringDoResource(Resource.String.desconto);

            var campo = AdicionarCampoCadastro(painel, label);
            // Both tabs use the seller-discount decimal mask, and both are parsed with the
            // seller-discount rounding on save.
            campo.AplicarMascaraDecimal(CamposEnum.DescontoDoVendedor, this);

            _listaDescontosOuAcrescimos.Add(campo);
            // Each new field gets the text handler, so typing into it can add the next field.
            AdicionarEventos(campo);
        }

        private EditText AdicionarCampoCadastro(LinearLayout painel, string label)
        {
            // Each field is a new CadastroCampo row with its own label and value view, appended at
            // the end of the panel.
            var inflated = LayoutInflater.Inflate(Resource.Layout.CadastroCampo, null) as LinearLayout;
            var txtLabel = inflated.FindViewById(Resource.Id.etiqueta) as TextView;
            txtLabel.Text = label;
            var campo = inflated.FindViewById(Resource.Id.valor) as EditText;
            campo.SetSingleLine();
            painel.AddView(inflated);
            return campo;
        }

        private void AdicionarEventos(EditText campo)
        {
            campo.TextChanged -= AoAlterarTexto;
            campo.TextChanged += AoAlterarTexto;
        }

        private void AoAlterarTexto(object sender, Android.Text.TextChangedEventArgs e)
        {
            // A new empty field is appended only when no field is blank, so after every edit at
            // least one blank field remains. For example, typing "5" into the only field leaves no
            // blanks and adds a second, empty one, while typing into an earlier field adds
            // nothing.
            if (!_listaDescontosOuAcrescimos.Any(campo => string.IsNullOrWhiteSpace(campo.Text)))
                CriarCampo();
        }

        private void LimparCampos()
        {
            // Both branches clear the shared list; only the panel differs, chosen by the flag
            // before the caller updates it.
            if (EstaNaAbaDeAcrescimo)
            {
                _painelAcrescimos.RemoveAllViews();
                _listaDescontosOuAcrescimos.Clear();
            }
            else
            {
                _painelDescontos.RemoveAllViews();
                _listaDescontosOuAcrescimos.Clear();
            }
        }

        private void OcultarView(View view) => view.Visibility = ViewStates.Gone;
        private void ExibirView(View view) => view.Visibility = ViewStates.Visible;

        private async Task BotaoSalvarClicado()
        {
            var modeloPedidoAlterado = new ModeloPedido();
            var todosOsDescontosOuAcrescimos = new List<decimal>();

            // The values and the changed model are computed inside AppTask.Run; the result is read
            // through the captured variable after the await.
            await AppTask.Run(() =>
            {
                if (EstaNaAbaDeAcrescimo)
                {
                    // Surcharges arrive as negative values, so in add mode they go through the
                    // same method used for discounts, differing only in sign. For example, fields
                    // "10" and "5" in add mode pass [-10, -5] when rounding keeps them as they
                    // are.
                    todosOsDescontosOuAcrescimos = ObterTodosOsAcrescimos();

                    modeloPedidoAlterado =
                        EstaAdicionando
                        ? _modeloPedidoOriginal.AdicionarAcrescimosOuDescontosDoVendedorEmLote(todosOsDescontosOuAcrescimos.ToArray())
                        : _modeloPedidoOriginal.SubstituirAcrescimosDoVendedorEmLote(todosOsDescontosOuAcrescimos.ToArray());
                }
                else
                {
                    // Discount values of zero or less are dropped; for example, fields "0" and "3"
                    // give [3].
                    todosOsDescontosOuAcrescimos = ObterTodosOsDescontos();

                    modeloPedidoAlterado =
                        EstaAdicionando
                        ? _modeloPedidoOriginal.AdicionarAcrescimosOuDescontosDoVendedorEmLote(todosOsDescontosOuAcrescimos.ToArray())
                        : _modeloPedidoOriginal.SubstituirDescontosDoVendedorEmLote(todosOsDescontosOuAcrescimos.ToArray());
                }

                return modeloPedidoAlterado;
            });

            // A failed check leaves the screen open showing the message, and nothing is saved.
            var pedidoValidado = ValidarPedido(modeloPedidoAlterado);
            if (!pedidoValidado)
                return;

            SalvarPedido(modeloPedidoAlterado);

            // The screen closes only after the order and its items are saved.
            Finish();
        }

        private bool ValidarPedido(ModeloPedido modeloPedido)
        {
            // The batch-discount rule set is applied to the changed model through the use case
            // built over the original model.
            var (sucesso, mensagem) = _modeloPedidoValidacoesUseCase.Executar(ModeloPedidoValidacoesUseCase.ValidacoesDescontoEmLote, modeloPedido);

            if (sucesso)
                return true;

            ExibirMensagem((sucesso, mensagem));
            return false;
        }

        /// <summary>
        /// The alert runs as a task passed to TaskExceptions.TentarExecutar, so ValidarPedido
        /// returns false without waiting for it.
        /// </summary>
        private void ExibirMensagem((bool sucesso, string mensagem) resultadoValidacao) =>
            TaskExceptions.TentarExecutar(AlertViewFactory.Make().ExibirMensagem("Atenção!", resultadoValidacao.mensagem, "Entendi"));

        private void SalvarPedido(ModeloPedido modeloPedido)
        {
            // The changed model is written onto the loaded order, and the order and its items are
            // then saved in one transaction.
            var pedidoConvertido = modeloPedido.ConverterDoModeloParaPedido(_pedido);
            pedidoConvertido.SalvarPedidoEItensEmTransacao();
        }

        private List<decimal> ObterTodosOsAcrescimos()
        {
            var descontos = new List<decimal>();

            foreach (var campo in ObterCamposPreenchidos())
            {
                // Every filled field is rounded with the seller-discount rules and negated, with
                // no check on its sign.
                var descontoConvertido = CamposDoItemDoPedido.DescontoDoVendedor.Arredondar(campo.Trim());
                descontos.Add(decimal.Negate(descontoConvertido));
            }

            return descontos;
        }

        private List<decimal> ObterTodosOsDescontos()
        {
            var descontos = new List<decimal>();

            foreach (var campo in ObterCamposPreenchidos())
            {
                if (string.IsNullOrWhiteSpace(campo))
                    continue;

                var descontoConvertido = CamposDoItemDoPedido.DescontoDoVendedor.Arredondar(campo.Trim());

                if (descontoConvertido > 0)
                    descontos.Add(descontoConvertido);
            }

            return descontos;
        }

        /// <summary>
        /// Blank fields, such as the trailing empty one, are left out, so an untouched tab yields
        /// an empty list.
        /// </summary>
        private IEnumerable<string> ObterCamposPreenchidos()
        {
            var campos = _listaDescontosOuAcrescimos.Select(campo => campo.Text);

            return campos.Where(valor => !string.IsNullOrWhiteSpace(valor));
        }

        public override bool OnCreateOptionsMenu(IMenu menu)
        {
            MenuInflater.Inflate(Resource.Menu.menu_edicao_pedido, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // Home acts like back, and save starts the asynchronous save without blocking the
                // menu callback; the base result is returned in every case.
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                case Resource.Id.salvar:
                   TaskExceptions.TentarExecutar( BotaoSalvarClicado());
                    break;
            }

            return base.OnOptionsItemSelected(item);
        }

        private void ConfigurarToolbar()
        {
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.materialToolbar);

            // The toolbar is optional in the layout; the title is set either way.
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back_preto_24dp);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            Title = "Descontos e Acréscimos";
        }

        private void ObterViewsDaTela()
        {
            // Tab containers, panels, radio groups and message texts are looked up once here;
            // every handler above relies on these references.
            _descontosView = FindViewById<View>(Resource.Id.fragmentoCampoDeDescontos);
            _acrescimosView = FindViewById<View>(Resource.Id.fragmentoCampoDeAcrescimos);
            _painelDescontos = FindViewById<LinearLayout>(Resource.Id.painelDescontos);
            _painelAcrescimos = FindViewById<LinearLayout>(Resource.Id.painelAcrescimos);

            _grupoAdicionarSubstituirAcrescimo = FindViewById<RadioGroup>(Resource.Id.grupo_adicionar_substituir_acrescimo);
            _mensagemAdicionandoOuSubstituindoAcrescimo = FindViewById<TextView>(Resource.Id.txtMensagemAcrescimoOuSubstituirAcrescimo);
            _grupoAdicionarSubstituirDesconto = FindViewById<RadioGroup>(Resource.Id.grupo_adicionar_substituir_desconto);
            _mensagemAdicionandoOuSubstituindoDesconto = FindViewById<TextView>(Resource.Id.txtMensagemDescontoOuSubstituirDesconto);
        }
    }
}
