/*
 * An Android ViewModel for the order-editing screen that wraps a core EdicaoPedidoViewModel and
 * mirrors its loading state into a loading-dialog ViewModel. It also exposes LiveData channels
 * through which activity results (client, represented company, item edit, email, delivery address,
 * cancellation and several selectors) are posted to observers. It tracks how many payment
 * conditions exist for a represented company. It can also load the client's last payment condition
 * on a background task, for reading back later. The constructor runs in a set order: apply the
 * current loading state, subscribe to changes, create the gateway for the logged company, then
 * create the selectors. CarregarBetas must run before
 * ConfigurarCampoUltimaCondicaoPagamentoUtilizada, or that call does nothing.
 */
using System.Collections.Generic;
using Android.App;
using Android.Content;
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using Core.CondicoesDePagamento;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.ValorMinimoPorCondicaoDePagamento;
using Java.Interop;

namespace App.Droid.Pedidos
{
    public class EdicaoPedidoAndroidViewModel : AndroidX.Lifecycle.ViewModel
    {
        /// <summary>
        /// Created last in the constructor, after the gateway is ready.
        /// </summary>
        public readonly SeletoresControle Seletores;
        /// <summary>
        /// Cached result of the last ExecutarCount call; it stays 0 until a count is loaded, and 0
        /// makes ExibirCampoLivreCondicaoDePagamento query again.
        /// </summary>
        int _condicaoDePagamentoQuantidade;
        /// <summary>
        /// Set by InicializarDependencias during construction and read from a background task in
        /// ConfigurarCampoUltimaCondicaoPagamentoUtilizada.
        /// </summary>
        IPedidoGateway? _pedidoGateway;
        /// <summary>
        /// Starts with a holder of false; it becomes true when more than one payment condition is
        /// found, or takes whatever value AtualizarCondicaoDePagamento passes.
        /// </summary>
        MutableLiveData _atualizarCondicaoDePagamento { get; } = new MutableLiveData(new LiveDataHolder<bool>(false));
        public LiveData CondicaoDePagamentoFoiAtualizada => _atualizarCondicaoDePagamento;

        /// <summary>
        /// Each result channel starts with a null holder so observers can tell "no result yet" from
        /// a real value; PostValue delivers on the main thread later, so if several posts come
        /// before it runs, only the last one reaches observers.
        /// </summary>
        MutableLiveData _onActivityResultSelecionarCliente { get; } = new MutableLiveData(new LiveDataHolder<int?>(null));
        public LiveData OnActivityResultSelecionarCliente => _onActivityResultSelecionarCliente;

        public void ExecutarOnActivityResultSelecionarCliente(int clienteId)
        {
            _onActivityResultSelecionarCliente.PostValue(new LiveDataHolder<int?>(clienteId));
        }

        MutableLiveData _onActivityResultSelecionarRepresentada { get; } = new MutableLiveData(new LiveDataHolder<int?>(null));
        public LiveData OnActivityResultSelecionarRepresentada => _onActivityResultSelecionarRepresentada;

        public void ExecutarOnActivityResultSelecionarRepresentada(int representadaId)
        {
            _onActivityResultSelecionarRepresentada.PostValue(new LiveDataHolder<int?>(representadaId));
        }

        /// <summary>
        /// Unlike the other channels this holds a bare boolean, not a LiveDataHolder; it starts
        /// false and only ExecutarOnActivityResultAlterarItem posts to it, always with true.
        /// </summary>
        MutableLiveData _onActivityResultAlterarItem { get; } = new MutableLiveData(false);
        public LiveData OnActivityResultAlterarItem => _onActivityResultAlterarItem;

        public void ExecutarOnActivityResultAlterarItem()
        {
            _onActivityResultAlterarItem.PostValue(true);
        }

        MutableLiveData _onActivityResultEnviarEmail { get; } = new MutableLiveData(new LiveDataHolder<string?>(null));
        public LiveData OnActivityResultEnviarEmail => _onActivityResultEnviarEmail;

        public void ExecutarOnActivityResultEnviarEmail(string produtosSemEstoque)
        {
            _onActivityResultEnviarEmail.PostValue(new LiveDataHolder<string?>(produtosSemEstoque));
        }

        MutableLiveData _onActivityResultEnderecoEntrega { get; } = new MutableLiveData(new LiveDataHolder<int?>(null));
        public LiveData OnActivityResultEnderecoEntrega => _onActivityResultEnderecoEntrega;

        public void ExecutarOnActivityResultEnderecoEntrega(int enderecoSelecionadoId)
        {
            _onActivityResultEnderecoEntrega.PostValue(new LiveDataHolder<int?>(enderecoSelecionadoId));
        }

        MutableLiveData _onActivityResultRegistrarMotivoCancelamento { get; } = new MutableLiveData(false);
        public LiveData OnActivityResultRegistrarMotivoCancelamento => _onActivityResultRegistrarMotivoCancelamento;

        public void ExecutarOnActivityResultRegistrarMotivoCancelamento()
        {
            _onActivityResultRegistrarMotivoCancelamento.PostValue(true);
        }

        /// <summary>
        /// Selector channels pack the returned Intent and the result code into a one-entry
        /// dictionary, so a single LiveData value carries both.
        /// </summary>
        MutableLiveData _onActivityResultSeletorTransportadora { get; } = new MutableLiveData(new LiveDataHolder<IDictionary<Intent, Result>?>(null));
        public LiveData OnActivityResultSeletorTransportadora => _onActivityResultSeletorTransportadora;

        public void ExecutarOnActivityResultSeletorTransportadora(Intent intent, Result result)
        {
            var resultSeletor = new Dictionary<Intent, Result> { { intent, result } };
            var data = new LiveDataHolder<IDictionary<Intent, Result>>(resultSeletor);

            _onActivityResultSeletorTransportadora.PostValue(data);
        }

        MutableLiveData _onActivityResultSeletorCondicaoDePagamento { get; } = new MutableLiveData(new LiveDataHolder<IDictionary<Intent, Result>?>(null));
        public LiveData OnActivityResultSeletorCondicaoDePagamento => _onActivityResultSeletorCondicaoDePagamento;

        public void ExecutarOnActivityResultSeletorCondicaoDePagamento(Intent intent, Result result)
        {
            var resultSeletor = new Dictionary<Intent, Result> { { intent, result } };
            var data = new LiveDataHolder<IDictionary<Intent, Result>>(resultSeletor);

            _onActivityResultSeletorCondicaoDePagamento.PostValue(data);
        }

        MutableLiveData _onActivityResultSeletorContato { get; } = new MutableLiveData(new LiveDataHolder<IDictionary<Intent, Result>?>(null));
        public LiveData OnActivityResultSeletorContato => _onActivityResultSeletorContato;

        public void ExecutarOnActivityResultSeletorContato(Intent intent, Result result)
        {
            var resultSeletor = new Dictionary<Intent, Result> { { intent, result } };
            var data = new LiveDataHolder<IDictionary<Intent, Result>>(resultSeletor);

            _onActivityResultSeletorContato.PostValue(data);
        }

        MutableLiveData _onActivityResultSeletorTipoDePedido { get; } = new MutableLiveData(new LiveDataHolder<IDictionary<Intent, Result>?>(null));
        public LiveData OnActivityResultSeletorTipoDePedido => _onActivityResultSeletorTipoDePedido;

        public void ExecutarOnActivityResultSeletorTipoDePedido(Intent intent, Result result)
        {
            var resultSeletor = new Dictionary<Intent, Result> { { intent, result } };
            var data = new LiveDataHolder<IDictionary<Intent, Result>>(resultSeletor);

            _onActivityResultSeletorTipoDePedido.PostValue(data);
        }

        MutableLiveData _onActivityResultSeletorVendedor { get; } = new MutableLiveData(new LiveDataHolder<IDictionary<Intent, Result>?>(null));
        public LiveData OnActivityResultSeletorVendedor => _onActivityResultSeletorVendedor;

        public void ExecutarOnActivityResultSeletorVendedor(Intent intent, Result result)
        {
            var resultSeletor = new Dictionary<Intent, Result> { { intent, result } };
            var data = new LiveDataHolder<IDictionary<Intent, Result>>(resultSeletor);

            _onActivityResultSeletorVendedor.PostValue(data);
        }

        MutableLiveData _onActivityResultSeletorCamposExtras { get; } = new MutableLiveData(new LiveDataHolder<IDictionary<Intent, Result>?>(null));
        public LiveData OnActivityResultSeletorCamposExtras => _onActivityResultSeletorCamposExtras;

        public void ExecutarOnActivityResultSeletorCamposExtras(Intent intent, Result result)
        {
            var resultSeletor = new Dictionary<Intent, Result> { { intent, result } };
            var data = new LiveDataHolder<IDictionary<Intent, Result>>(resultSeletor);

            _onActivityResultSeletorCamposExtras.PostValue(data);
        }

        MutableLiveData _exibirResumoItemPedido { get; } = new MutableLiveData(new LiveDataHolder<bool>(false));
        public LiveData ExibirResumoItemPedido => _exibirResumoItemPedido;

        /// <summary>
        /// Holds the client's last payment condition; it stays null until the background query in
        /// ConfigurarCampoUltimaCondicaoPagamentoUtilizada posts a result.
        /// </summary>
        MutableLiveData _ultimaCondicaoPagamentoCliente { get; } = new MutableLiveData(new LiveDataHolder<CondicaoPagamentoPedidoModel?>(null));

        /// <summary>
        /// Posts true only when the represented company has more than one payment condition; with 0
        /// or 1 nothing is posted and observers keep the previous value.
        /// </summary>
        void AoCarregarTelaConfigureCondicaoDePagamento(int representadaID)
        {
            _condicaoDePagamentoQuantidade = NovoObterCondicoesDePagamentoUsecaseFactory.Make().ExecutarCount(representadaID);

            if(_condicaoDePagamentoQuantidade > 1)
            {
                _atualizarCondicaoDePagamento.PostValue(new LiveDataHolder<bool>(true));
            }
        }

        /// <summary>
        /// Returns true when no payment condition is registered, so a free-text field is shown
        /// instead. Example: the cached count is 0, so the count is reloaded; a reload that returns
        /// 0 gives true, and a reload that returns 3 posts true and gives false. A cached count of
        /// 1 is not reloaded and gives false.
        /// </summary>
        public bool ExibirCampoLivreCondicaoDePagamento(int representadaID, int clienteID)
        {
            if(_condicaoDePagamentoQuantidade <= 0)
            {
                AoCarregarTelaConfigureCondicaoDePagamento(representadaID);
            }
            return _condicaoDePagamentoQuantidade < 1;
        }

        public void ConfigurarExibirResumoItemPedido(bool valor)
        {
            _exibirResumoItemPedido.PostValue(new LiveDataHolder<bool>(valor));
        }

        /// <summary>
        /// The count is reloaded first, so a post of true from the reload can come before the
        /// explicit post; because the explicit post comes second, the last value is always
        /// atualizar.
        /// </summary>
        public void AtualizarCondicaoDePagamento(bool atualizar, int representadaID)
        {
            AoCarregarTelaConfigureCondicaoDePagamento(representadaID);
            _atualizarCondicaoDePagamento.PostValue(new LiveDataHolder<bool>(atualizar));
        }

        /// <summary>
        /// Holds the order model state; the ModeloPedido properties below just read and write
        /// through to it.
        /// </summary>
        public EdicaoPedidoViewModel ViewModelCore { get; } = new EdicaoPedidoViewModel();

        public Core.Pedidos.Modelo.ModeloPedido ModeloPedido
        {
            get => ViewModelCore.ModeloPedido;
            set => ViewModelCore.ModeloPedido = value;
        }

        public Core.Pedidos.Modelo.ModeloPedidoInformacoesAdicionais ModeloPedidoInformacoesAdicionais
        {
            get => ViewModelCore.ModeloPedidoInformacoesAdicionais;
            set => ViewModelCore.ModeloPedidoInformacoesAdicionais = value;
        }

        public Utils.UI.CarregandoDialogAndroidViewModel CarregandoDialogViewModel { get; } =
            Utils.UI.CarregandoDialogAndroidViewModel.Make();

        public EdicaoPedidoAndroidViewModel()
        {
            // Applies the current state before subscribing, so the dialog is correct even if no
            // change event ever fires.
            AoAtualizarCarregamento(ViewModelCore.Carregamento);

            ViewModelCore.CarregamentoAtualizado += AoAtualizarCarregamento;

            // Needs Sessao.sessao.EmpresaLogada, so a logged company must exist when this
            // ViewModel is constructed.
            InicializarDependencias();

            Seletores = new SeletoresControle();
        }

        public bool DeveExibirUltimaCondicaoPagamentoCliente { get; private set; }

        /// <summary>
        /// Must be called before ConfigurarCampoUltimaCondicaoPagamentoUtilizada; until then the
        /// flag is false.
        /// </summary>
        public void CarregarBetas()
        {
            DeveExibirUltimaCondicaoPagamentoCliente = Core.Administrativo.RecursosBeta.AcessoRecursoBetaServices.TemAcessoAoRecursoMobileExibirUltimaCondicaoPagamentoDoClienteAndroid();
        }

        public LiveData UltimaCondicaoPagamentoCliente => _ultimaCondicaoPagamentoCliente;

        /// <summary>
        /// Returns at once when the beta flag is off. Otherwise it queries the gateway off the main
        /// thread; that is why the result is sent with PostValue, since LiveData allows setValue
        /// only on the main thread.
        /// </summary>
        public void ConfigurarCampoUltimaCondicaoPagamentoUtilizada(int clientePedidoId, int representadaPedidoId)
        {
            if (!DeveExibirUltimaCondicaoPagamentoCliente)
                return;

            AppTask.Run(() =>
            {
                var ultimaCondicaoPagamento =
                    _pedidoGateway.ObterUltimaCondicaoPagamentoDoCliente(clientePedidoId, representadaPedidoId);
                _ultimaCondicaoPagamentoCliente.PostValue(new LiveDataHolder<CondicaoPagamentoPedidoModel>(ultimaCondicaoPagamento));
            });
        }

        /// <summary>
        /// Reads the LiveData value synchronously and turns the Java object back into the managed
        /// holder. It returns null if nothing has been loaded yet or the query returned null, so a
        /// caller that runs before the background task ends gets null.
        /// </summary>
        public Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo.OptionModel BuscarUltimaCondicaoPagamento()
        {
            var ultimaCondicaoPagamentoModel = _ultimaCondicaoPagamentoCliente.Value.JavaCast<LiveDataHolder<CondicaoPagamentoPedidoModel>>()?.Value;
            if (ultimaCondicaoPagamentoModel == null)
                return null;

            return new Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo.OptionModel(
                ultimaCondicaoPagamentoModel.Id,
                ultimaCondicaoPagamentoModel.Nome,
                true,
                false);
        }

        private void InicializarDependencias()
        {
            // The gateway is bound to the ID of the company logged in at construction time.
            _pedidoGateway = PedidoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
        }

        /// <summary>
        /// Forwards every loading-state change from the core ViewModel to the dialog.
        /// </summary>
        void AoAtualizarCarregamento(CarregamentoDialogViewState viewState)
        {
            CarregandoDialogViewModel.Atualizar(viewState);
        }
    }
}
