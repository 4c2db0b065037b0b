/*
 * Lets the user type one discount for a single policy rule and apply it in bulk to every order
 * item that rule affects, then saves the order and reports back. Apresentar passes the policy,
 * reduced to the chosen rule, as JSON along with the order id. OnCreate reads both, loads the
 * affected items, the stored rule and an order model, and wires the buttons. On apply, the stored
 * order is reloaded and the discount flows through the order model into matching items. Policies
 * are recalculated and the flex balance is checked; only then is the order saved and Result.Ok
 * returned.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using App.Droid.Extensions;
using App.Droid.Politicas.Sugestoes;
using App.Droid.SaldoFlex.Presenters;
using App.Droid.Utils;
using Core.Administrativo.RecursosBeta;
using Core.CasasDecimais;
using Core.CondicoesDePagamento;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Factories;
using Core.PoliticasComerciais.Usecases;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Modelo.UseCases;
using Core.Pedidos.Rentabilidade;
using Core.Produtos.Imagens;
using Core.SaldoFlex.Usecases;
using Core.SaldoFlex.UI.Presenters;
using Core.SaldoFlex.UI.Usecases;
using Core.Infraestrutura.Utils;
using Newtonsoft.Json;

namespace App.Droid.Politicas.DescontosEmLote
{
    [Activity(Label = "PoliticaDescontosLoteAplicarDescontoActivity", WindowSoftInputMode = SoftInput.AdjustResize)]
    public class PoliticaDescontosLoteAplicarDescontoActivity : AppCompatActivity
    {
        /// <summary>
        /// Intent extra keys: the first two carry input from Apresentar, and the third carries the
        /// result flag read back by UsuarioAplicouDescontoEmLote.
        /// </summary>
        private const string IntentKeyPolitica = "IntentKeyPolitica";
        private const string IntentKeyPedidoId = "IntentKeyPedidoId";
        private const string IntentKeyUsuarioAplicouDescontoEmLote = "IntentKeyUsuarioAplicouDescontoEmLote";
        private PoliticaViewModel _politicaViewModel;
        private int _pedidoId;
        private IEnumerable<RegraAplicadaItemViewModel> _itensAfetadosViewModels;
        /// <summary>
        /// The first rule is the chosen one, because Apresentar serializes the policy with only
        /// that rule in Regras.
        /// </summary>
        private PoliticaRegraViewModel PoliticaRegraViewModel
            => _politicaViewModel.Regras.First();
        /// <summary>
        /// Rule loaded from the SQLite gateway by the view model's RegraId; it seeds the discount
        /// input, and its RegraId keys the bulk change on apply.
        /// </summary>
        private RegraDeDescontoStruct _politicaRegra;
        private DescontoDePoliticaView _descontoView;
        /// <summary>
        /// Order model built once in OnCreate; the discount is applied to it on each tap of
        /// Aplicar.
        /// </summary>
        private ModeloPedido _modeloPedido;

        /// <summary>
        /// Current value typed in the discount field, read only when the user taps Aplicar.
        /// </summary>
        private decimal Desconto => _descontoView.ViewModel.Desconto;

        /// <summary>
        /// Starts the screen for a result; the caller's OnActivityResult gets requestCode back and
        /// uses UsuarioAplicouDescontoEmLote to tell whether the discount was saved.
        /// </summary>
        public static void Apresentar(AppCompatActivity activity, int requestCode, int pedidoId, PoliticaViewModel politica, PoliticaRegraViewModel regra)
        {
            string GerarJsonDaPoliticaSemAsOutrasRegras()
            {
                // regras is a copy of politica.Regras, so the restoring loop below puts the
                // original rules back after politica.Regras is cleared.
                var regras = politica.Regras.ToList();
                politica.Regras.Clear();
                politica.Regras.Add(regra);
                // The JSON now holds the policy with just the chosen rule, so the opened screen
                // finds it as Regras.First().
                var json = JsonConvert.SerializeObject(politica);
                politica.Regras.Clear();
                foreach (var umaRegra in regras)
                    politica.Regras.Add(umaRegra);
                return json;
            }

            var politicaJson = GerarJsonDaPoliticaSemAsOutrasRegras();
            var intent = new Intent(activity, typeof(PoliticaDescontosLoteAplicarDescontoActivity));
            intent.PutExtra(IntentKeyPolitica, politicaJson);
            intent.PutExtra(IntentKeyPedidoId, pedidoId);
            activity.StartActivityForResult(intent, requestCode);
        }

        /// <summary>
        /// Runs only after the order was saved; the true flag separates a save from closing with
        /// the back arrow, which finishes without setting a result.
        /// </summary>
        private static void RetornarResultadoDaActivity(PoliticaDescontosLoteAplicarDescontoActivity activity)
        {
            var data = new Intent();
            data.PutExtra(IntentKeyUsuarioAplicouDescontoEmLote, true);
            activity.SetResult(Result.Ok, data);
            activity.Finish();
        }

        /// <summary>
        /// True only for Result.Ok with the flag set; a missing flag reads as false.
        /// </summary>
        internal static bool UsuarioAplicouDescontoEmLote(Result resultCode, Intent data)
            => resultCode == Result.Ok && data.GetBooleanExtra(IntentKeyUsuarioAplicouDescontoEmLote, false);

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.politica_desconto_em_lote_aplicar_desconto_activity);
            // Order matters: the policy view model feeds PoliticaRegraViewModel, which the
            // toolbar, item loading and rule loading read. The order id must come before item and
            // model loading, and the rule before CarregarViews, which builds the discount input
            // from it.
            CarregarPoliticaViewModel();
            CarregarPedidoId();
            SetupToolbar();
            CarregarPedidoItensAfetados();
            CarregarPoliticaRegra();
            CarregarViews();
            CarregarModeloPedido();
            FindViewById<AppCompatTextView>(Resource.Id.politica_descontos_em_lote_itens_afetados_quantidade).Click += (sender, args) => UsuarioClicouEmVerItensAfetados();
            var politicaCard = new PoliticaCard(this, FindViewById<Android.Widget.LinearLayout>(Resource.Id.politicas_aplicar_desconto_politica_card));
            if(_politicaViewModel != null)
                politicaCard.AtribuirViewModel(_politicaViewModel);
        }

        private void CarregarModeloPedido()
        {
            var mostrarStQuandoStTiver = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
            var temAcessoAoCasasDecimais = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();
            // Built once for the logged company and this order; the two beta-access flags are
            // passed to the use case as read.
            _modeloPedido = IniciarModeloPedidoUseCaseFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(_pedidoId, mostrarStQuandoStTiver, temAcessoAoCasasDecimais);
        }

        private void SetupToolbar()
        {
            var toolbar = FindViewById<Toolbar>(Resource.Id.toolbarActivity);
            toolbar.Title = PoliticasComerciaisServices.ObterTituloParaDescontoEmLoteAplicar(PoliticaRegraViewModel.DescontoViewModel);
            SetSupportActionBar(toolbar);
            // The back arrow closes without a result, so the caller sees no bulk discount applied.
            toolbar.NavigationClick += (sender, args) => Finish();
            toolbar.FindViewById<AppCompatButton>(Resource.Id.politica_toolbar_aplicar)
                  .Click += (sender, args) => UsuarioClicouEmAplicar();
        }

        private void CarregarViews()
        {
            var descontoView = FindViewById<AppCompatEditText>(Resource.Id.politica_descontos_em_lote_descontos);
            descontoView.AplicarMascaraDecimal(CamposEnum.DescontoDePolitica, this);
            _descontoView = DescontoDePoliticaView.Make(descontoView, _politicaRegra);
            // The label text is derived from the discount view model, which was built from the
            // stored rule.
            FindViewById<AppCompatTextView>(Resource.Id.politica_descontos_em_lote_label).Text = PoliticaPresenter.ObterLabelPeloDescontoMaximo(_descontoView.ViewModel);
        }

        private void CarregarPoliticaRegra()
            => _politicaRegra = new PoliticaDeDescontosGatewaySQLite().ObterRegraDeDescontoPorId((int)PoliticaRegraViewModel.RegraId);

        private void CarregarPedidoItensAfetados()
        {
            // Returns the order items under this rule plus the order's total item count; for
            // example 3 and 10 make the label read "Esta alteração afetará 3 de 10 itens no
            // pedido".
            var (itens, totalItensNoPedido) = ObterItensComDescontosDescontoEmLoteFactory.Make(PedidoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID)).Executar(_pedidoId, (int)PoliticaRegraViewModel.RegraId);
            _itensAfetadosViewModels = RegraAplicadaItemViewModelFactory.MakeFromItemPedido(PoliticaRegraViewModel, itens);
            AtribuirDescricaoDosItensAfetados(itens.Count, totalItensNoPedido);
        }

        private void CarregarPedidoId()
            => _pedidoId = Intent?.Extras.GetInt(IntentKeyPedidoId) ?? 0;

        private void CarregarPoliticaViewModel()
        {
            var politicaJson = Intent?.Extras?.GetString(IntentKeyPolitica);
            // Without JSON, _politicaViewModel stays null.
            if (string.IsNullOrWhiteSpace(politicaJson)) return;
            _politicaViewModel = JsonConvert.DeserializeObject<PoliticaViewModel>(politicaJson);
            _politicaViewModel.RegrasDesaparecerBotaoNavegarAdiante();
        }

        private void AtribuirDescricaoDosItensAfetados(int totalItensAfetados, int totalItensDoPedido)
        {
            FindViewById<AppCompatTextView>(Resource.Id.politica_descontos_em_lote_itens_afetados_quantidade).Text = $"Esta alteração afetará {totalItensAfetados} de {totalItensDoPedido} itens no pedido";
        }

        private void UsuarioClicouEmVerItensAfetados()
        {
            // Hands the item view models built in OnCreate to the list screen, which is started
            // without expecting a result.
            PoliticaRegraAplicadaItensActivity.Apresentar(this, _politicaViewModel.Nome, _itensAfetadosViewModels);
        }

        private void UsuarioClicouEmAplicar()
        {
            try
            {
                // Saves only when the flex balance check passes; otherwise the use case has been
                // given the presenter to report the problem, and this just returns.
                var (podeSerAplicado, pedidoAtualizado) = PoliticaPodeSerAplicada();
                if (!podeSerAplicado) return;
                SalvarEFechar(pedidoAtualizado);
            }
            catch (BloqueioDeItensComRentabilidadeRuimException exception)
            {
                // These three exceptions carry a message meant for the user, which is shown as is
                // and not logged.
                this.MostrarMensagemErro(exception.Message);
            }
            catch(TotalDoPedidoMenorQueValorMinimoDaCondicaoDePagamentoException exception)
            {
                this.MostrarMensagemErro(exception.Message);
            }
            catch(AcrescimoDescontoInvalidoException exception)
            {
                this.MostrarMensagemErro(exception.Message);
            }
            catch (Exception ex)
            {
                // Any other failure gets a generic message and is logged; nothing was saved,
                // because saving is the last step of the try.
                this.MostrarMensagemErro("Não foi possível realizar a operação. Por favor, tente novamente. Caso o erro persista, entre em contato através do email contato@empresa.example.");
                DevLogGateway.LogarErro(ex);
            }
        }

        private (bool podeSerAplicado, Pedido pedidoAtualizado) PoliticaPodeSerAplicada()
        {
            // The order is rebuilt before validation, but nothing is persisted until
            // SalvarEFechar.
            var pedidoAtualizado = ObterPedidoAtualizado();
            return (ValidarSaldoFlex(pedidoAtualizado), pedidoAtualizado);
        }

        private Pedido ObterPedidoAtualizado()
        {
            // Reloads the stored order, so the discount is applied to its persisted state.
            var pedido = PedidoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID).ObterPorId(_pedidoId) as Pedido;
            var pedidoAtualizado = ObterPedidoAtualizadoComModelo(pedido, _politicaRegra.RegraId, Desconto);
            // Flex balance values are assigned after the discount, so ValidarSaldoFlex checks the
            // discounted values.
            AtribuirValorSaldoFlexNosItemsEPedidoUseCase.Executar(pedidoAtualizado);            
            return pedidoAtualizado;
        }

        private Pedido ObterPedidoAtualizadoComModelo(Pedido pedido, int regraId, decimal descontoAplicado)
        {
            // The field takes the returned model, so a second tap applies against the model
            // already altered by the first.
            _modeloPedido = _modeloPedido.AlterarDescontoDePoliticaEmLote(regraId, descontoAplicado);
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();
            // Each order item that has a model item with the same Id is replaced in place, at the
            // same index, by the model's converted item carrying the new discount.
            for(var indice = 0; indice < pedido.Itens.Count; indice++)
            {
                var item = pedido.Itens[indice];
                var itemDoModeloPedido = _modeloPedido.Itens.FirstOrDefault(i => i.Id == item.ID);
                if (itemDoModeloPedido.Id == item.ID)
                    pedido.Itens[indice] = itemDoModeloPedido.ConverterDoModeloParaItemPedido(pedido.EmpresaID, obterUrlDaImagemDoProduto);
            }

            // Recomputes the policies across the whole order after the item changes, and returns
            // the result as a Pedido.
            return AtualizarPoliticasDeDescontoEValidarPedidoFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(pedido) as Pedido;
        }

        private bool ValidarSaldoFlex(Pedido pedidoAtualizado)
        {
            var presenter = new SaldoFlexInsuficientePresenter(this);
            // Returns whether the seller's flex balance covers the updated order; the presenter
            // bound to this activity lets the use case show the problem.
            return ValidarEApresentarErroDoSaldoFlexDoVendedorAoEditarPedidoUseCase.Executar(presenter, pedidoAtualizado);
        }

        private void SalvarEFechar(Pedido pedidoAtualizado)
        {
            // Persisting happens before the success result, so the caller can rely on saved data.
            pedidoAtualizado.SalvarPedidoEItens();
            RetornarResultadoDaActivity(this);
        }
    }
}
