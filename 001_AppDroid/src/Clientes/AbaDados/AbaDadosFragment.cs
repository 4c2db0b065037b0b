/*
 * Hosts the client data tab. It reads the client id from the host activity's intent and gets an
 * AbaDadosViewModelAndroid for it through ObterViewModel. It then fills a RecyclerView through
 * AbaDadosAdapter. Two LiveData streams drive the screen: the tab state toggles the loading, error
 * and list views, and the section list feeds the adapter. Taps on cards come back as
 * IndiceAcaoAbaDados values and become metric events, a dialog or new activities built from the
 * view model's loaded ModeloAbaDados.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.Fragment.App;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Clientes.LimiteDeCredito;
using App.Droid.Clientes.NotasFiscais;
using App.Droid.Extensions;
using App.Droid.Metricas;
using App.Droid.Navegacao;
using App.Droid.Utils;
using App.Droid.Utils.Componentes.Estados;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using Core.Clientes.Utils;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;
using Core.Metricas.Interfaces;
using JetBrains.Annotations;
using AbaDadosCore = Core.Clientes.AbaDados;
using Exception = System.Exception;

namespace App.Droid.Clientes.AbaDados
{
    public class AbaDadosFragment : Fragment
    {
        private IMetricas _metricas;
        private IConexaoInternet _conexaoInternet;
        /// <summary>
        /// Intent extra key read here for the client id and also written into the intents for the
        /// credit limit and invoice screens.
        /// </summary>
        private const string ChaveClienteId = "ClienteID";

        private AbaDadosViewModelAndroid _viewModel;

        private RecyclerView _rvAbaDados;
        private AbaDadosAdapter _adapter;

        private CarregamentoView _cvCarregamento;
        private ErroView _evErro;


        public AbaDadosFragment() { }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(Resource.Layout.frag_abadados, container, false);
        }

        /// <summary>
        /// Order matters: the view model and views must exist before the observers are attached,
        /// and the adapter must exist before sections can be pushed into it. ConfigurarSecoes runs
        /// last so the load starts only once everything is wired.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            InicializarDependencias();
            InicializarViewModel();

            InicializarLayouts(view);
            ConfigurarRecyclerView(view);

            CriarObservers();

            ConfigurarSecoes();
        }

        private void InicializarDependencias()
        {
            _metricas = MetricasAndroidFactory.Make(Context);
            _conexaoInternet = new ConexaoInternet(Context);
        }

        /// <summary>
        /// A missing ClienteID extra yields 0, which is passed unchanged to the view model
        /// constructor.
        /// </summary>
        private void InicializarViewModel()
        {
            var clienteId = RequireActivity().Intent.GetIntExtra(ChaveClienteId, 0);

            _viewModel = this.ObterViewModel(() => new AbaDadosViewModelAndroid(clienteId));
        }

        private void InicializarLayouts(View view)
        {
            _cvCarregamento = view.FindViewById<CarregamentoView>(Resource.Id.cvCarregamento);
            _evErro = view.FindViewById<ErroView>(Resource.Id.evErro);
        }

        /// <summary>
        /// The adapter starts with an empty list, so the list shows nothing until the Secoes
        /// observer calls Atualizar; card taps are routed to AcaoCliqueRecyclerView.
        /// </summary>
        private void ConfigurarRecyclerView(View view)
        {
            _adapter = new AbaDadosAdapter(new(), AcaoCliqueRecyclerView);
            _rvAbaDados = view.FindViewById<RecyclerView>(Resource.Id.rvAbaDados);
            _rvAbaDados.SetAdapter(_adapter);
        }

        private void CriarObservers()
        {
            // The fragment is the lifecycle owner. Each handled branch sets all three areas, so
            // exactly one of loading, error or list ends up visible. A null state matches none of
            // the type cases and falls to default, leaving the views as they are.
            _viewModel.EstadoAba.Observe(
                this,
                LiveDataObserverFactory.CreateLiveDataHolderObserver<UiState>(state =>
                {
                    switch (state)
                    {
                        case UiState.Carregando:
                            _evErro.ExibirView(estaVisivel: false);
                            ConfigurarLayoutCarregamento();
                            _rvAbaDados.ExibirView(estaVisivel: false);
                            break;
                        case UiState.Sucesso:
                            _evErro.ExibirView(estaVisivel: false);
                            _cvCarregamento.ExibirView(estaVisivel: false);
                            _rvAbaDados.ExibirView();
                            break;
                        // An error replayed to a recreated fragment is hidden again by the loading
                        // and success branches.
                        case UiState.Erro erro:
                            _cvCarregamento.ExibirView(estaVisivel: false);
                            _rvAbaDados.ExibirView(estaVisivel: false);
                            ConfigurarMensagemErro(erro);
                            break;
                        default:
                            break;
                    }
                }));

            _viewModel.Secoes.Observe(
                this,
                LiveDataObserverFactory.CreateLiveDataHolderObserver<List<BaseSecaoDadosCliente>>(
                    secoes =>
                    {
                        // A null list is skipped, so the adapter keeps its current sections
                        // instead of being cleared.
                        if (secoes != null)
                        {
                            _adapter.Atualizar(secoes);
                        }
                    }));
        }

        /// <summary>
        /// Clears any earlier message before showing the loading view with a fixed title.
        /// </summary>
        private void ConfigurarLayoutCarregamento()
        {
            _cvCarregamento.ConfigurarTitulo("Buscando informações...");
            _cvCarregamento.ConfigurarMensagem(string.Empty);
            _cvCarregamento.ExibirView();
        }

        private void ConfigurarMensagemErro(UiState.Erro erro)
        {
            _evErro.ConfigurarIcone(erro.Icone);
            _evErro.ConfigurarTitulo(erro.Titulo);
            _evErro.ConfigurarMensagem(erro.Mensagem);
            _evErro.ExibirView();
        }

        /// <summary>
        /// Connectivity is sampled once, before loading; the view model uses it to decide whether
        /// the e-commerce button is offered. The task is handed to TaskExceptions.TentarExecutar
        /// rather than awaited, so OnViewCreated returns at once.
        /// </summary>
        private void ConfigurarSecoes()
        {
            var possuiConexaoInternet = _conexaoInternet.PossuiConexaoInternet();
            var task = _viewModel.CarregarDadosAsync(possuiConexaoInternet);
            TaskExceptions.TentarExecutar(task);
        }

        /// <summary>
        /// Receives the action of the tapped row from the situation or contact card; any value
        /// without a case is ignored.
        /// </summary>
        private void AcaoCliqueRecyclerView(IndiceAcaoAbaDados indiceAcao)
        {
            switch (indiceAcao)
            {
                case IndiceAcaoAbaDados.ClienteBloqueado:
                    EnviarEventoFirebaseClicouInfoClienteBloqueado();
                    break;
                case IndiceAcaoAbaDados.ListagemTitulos:
                    AbrirListagemTitulos();
                    break;
                case IndiceAcaoAbaDados.ConsultaLimitesCredito:
                    AbrirLimitesDeCredito();
                    break;
                case IndiceAcaoAbaDados.CriarAcessoEcommerce:
                    AbrirCriarAcessoEcommerce();
                    break;
                case IndiceAcaoAbaDados.EnviarEmail:
                    AbrirEnviarEmail();
                    break;
                case IndiceAcaoAbaDados.DiscarTelefone:
                    AbrirDiscarTelefone();
                    break;
                case IndiceAcaoAbaDados.Mapa:
                    AbrirMapa();
                    break;
                case IndiceAcaoAbaDados.ConsultaNotasFiscais:
                    AbrirNotasFiscais();
                    break;
                default:
                    return;
            }
        }

        /// <summary>
        /// Logs the blocked-client tap as a metric, tagged with the logged-in company id from the
        /// session.
        /// </summary>
        private void EnviarEventoFirebaseClicouInfoClienteBloqueado() =>
             _metricas.LogarEvento("clicou_texto_cliente_bloqueado", Sessao.sessao.EmpresaLogada.ID);

        /// <summary>
        /// The handlers below read ModeloAbaDados, which the view model sets during a load. This
        /// one opens the titles list for the client, using the titles status from that model and a
        /// fixed string argument.
        /// </summary>
        private void AbrirListagemTitulos()
        {
            var clickAreaTitulos = new ClickAreaTitulosListener(RequireActivity(),
                _viewModel.ModeloAbaDados.Cliente.ID,
                _viewModel.ModeloAbaDados.StatusTitulos);

            clickAreaTitulos.AbrirListaTitulos("abriu_titulos_pelo_detalhamento_cliente");
        }

        /// <summary>
        /// Sends the client id under ChaveClienteId, plus the two display names that
        /// FormatacaoDadosCliente derives from the client's NomeFantasia and RazaoSocial.
        /// </summary>
        private void AbrirLimitesDeCredito()
        {
            var intent = new Intent(RequireActivity(), typeof(LimiteCreditoActivity));
            intent.PutExtra(ChaveClienteId, _viewModel.ModeloAbaDados.Cliente.ID);

            var (nomeFantasia, razaoSocial) =
                FormatacaoDadosCliente.ObterNomeFantasiaRazaoSocial(
                    _viewModel.ModeloAbaDados.Cliente.NomeFantasia,
                    _viewModel.ModeloAbaDados.Cliente.RazaoSocial);

            intent.PutExtra("NomeFantasia", nomeFantasia);
            intent.PutExtra("RazaoSocial", razaoSocial);
            StartActivity(intent);
        }

        /// <summary>
        /// A client flagged CadastradoOffline gets the dialog instead, and the access screen is not
        /// opened.
        /// </summary>
        private void AbrirCriarAcessoEcommerce()
        {
            if (_viewModel.ModeloAbaDados.Cliente.CadastradoOffline)
            {
                MostrarDialogClienteB2BSincronizacao();
                return;
            }

            AbrirActivityCriarAcessoEcommerce();
        }

        /// <summary>
        /// Passes the client id and the model's e-mails without B2B access as a string array list,
        /// under keys defined by ClienteAcessoB2B.
        /// </summary>
        private void AbrirActivityCriarAcessoEcommerce()
        {
            var intent = new Intent(RequireActivity(), typeof(ClienteAcessoB2B));
            intent.PutExtra(ClienteAcessoB2B.CLIENTE_ID, _viewModel.ModeloAbaDados.Cliente.ID);

            var emails = _viewModel.ModeloAbaDados.EmailsSemAcessoB2B.ToList();
            intent.PutStringArrayListExtra(ClienteAcessoB2B.LISTA_EMAILS, emails);

            StartActivity(intent);
        }

        /// <summary>
        /// Inflates the custom layout with no parent, wraps it in CustomDialog, and wires the
        /// layout's OK button to dismiss that dialog.
        /// </summary>
        private void MostrarDialogClienteB2BSincronizacao()
        {
            var inflate = (LayoutInflater)RequireActivity().GetSystemService(Context.LayoutInflaterService);
            var viewDialog = inflate.Inflate(Resource.Layout.dialog_customizado_button, null);

            var customDialog = new CustomDialog(RequireActivity(), viewDialog);
            var btnOk = viewDialog.FindViewById<Button>(Resource.Id.btn_ok_dialog);
            btnOk.Click += (sender, e) => customDialog.Dismiss();

            customDialog.Show();
        }

        /// <summary>
        /// These three use the model's PrimeiroEmail, PrimeiroTelefone and EnderecoMapa
        /// respectively, with the host activity as context.
        /// </summary>
        private void AbrirEnviarEmail() => ClickLayoutEmail.AbrirEnviarEmail(RequireActivity(), _viewModel.ModeloAbaDados.PrimeiroEmail);

        private void AbrirDiscarTelefone() => NavegarParaFazerLigacao.Executar(RequireActivity(), _viewModel.ModeloAbaDados.PrimeiroTelefone);

        private void AbrirMapa() => NavegarParaEndereco.Executar(RequireActivity(), _viewModel.ModeloAbaDados.EnderecoMapa);

        /// <summary>
        /// Builds the same extras as AbrirLimitesDeCredito but opens NotaFiscalActivity.
        /// </summary>
        private void AbrirNotasFiscais()
        {
            var intent = new Intent(RequireActivity(), typeof(NotaFiscalActivity));
            intent.PutExtra(ChaveClienteId, _viewModel.ModeloAbaDados.Cliente.ID);

            var (nomeFantasia, razaoSocial) =
                                FormatacaoDadosCliente.ObterNomeFantasiaRazaoSocial(
                                    _viewModel.ModeloAbaDados.Cliente.NomeFantasia,
                                    _viewModel.ModeloAbaDados.Cliente.RazaoSocial);

            intent.PutExtra("NomeFantasia", nomeFantasia);
            intent.PutExtra("RazaoSocial", razaoSocial);

            StartActivity(intent);
        }
    }
}
