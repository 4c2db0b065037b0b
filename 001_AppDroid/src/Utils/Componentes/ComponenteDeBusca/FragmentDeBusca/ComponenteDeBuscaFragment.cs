/*
 * Runs the item search screen that a selector field opens. It reads the selector type, page title
 * and a JSON query configuration from the host activity's intent and loads them into its view
 * model. It then lists the options in a RecyclerView, filtered by the activity's search action.
 * Selecting an item updates the view model and refreshes the adapter. Single-choice screens return
 * at once, while multiple-choice screens return when the activity's save action fires. The result
 * goes back under ComponenteDeBuscaChave as a JSON list of OptionModel with Result.Ok, and the
 * activity is finished.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Fragment.App;
using AndroidX.Lifecycle;
using AndroidX.RecyclerView.Widget;
using Newtonsoft.Json;
using App.Droid.Clientes.NovaEdicaoCliente.Seletores;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.ActivityBase;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using App.Droid.Utils.Lifecycle;
using App.Droid.Utils.UI;
using static App.Droid.Utils.Componentes.ComponenteDeBusca.SelecionadorDeItensView;
using R = App.Droid.Resource;

namespace App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca
{
    public class ComponenteDeBuscaFragment : AndroidX.Fragment.App.Fragment
    {
        /// <summary>
        /// Extra key under which Salvar puts the JSON list of selected items;
        /// SelecionadorDeItensView reads the same key from the result intent.
        /// </summary>
        public const string ComponenteDeBuscaChave = "ComponenteDeBuscaChave";
        private ComponenteDeBuscaViewModel _viewModel {get; set;}
        private BaseViewModel _baseViewModel;
        private RecyclerView _rvItens;
        private LinearLayout _llSkeleton;
        private ConstraintLayout _lvvEmptuList;
        private SearchListAdapter _adapter;
        public ComponenteDeBuscaFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _viewModel = this.ObterViewModel(() => new ComponenteDeBuscaViewModel());
            // The selector sends its enum as an int, so 0 maps to SINGLE and 1 to MULTIPLE; a
            // missing extra falls back to 0, which is SINGLE.
            var tipo = Activity.Intent.GetIntExtra(SelecionadorDeItensView.TipoDoSelecionador, 0);
            _viewModel.TipoCampo = (SelecionadorTipo)tipo;
            var titulo = Activity.Intent.GetStringExtra(SelecionadorDeItensView.TitudoDaPagina) ?? "Selecionar Item";
            var consultarOpcoes = Activity.Intent.GetStringExtra(SelecionadorDeItensView.RegistroConsultar);
            if (!string.IsNullOrEmpty(consultarOpcoes))
            {
                var classeConsulta = JsonConvert.DeserializeObject<EdicaoPedidoConfigurarSeletores>(consultarOpcoes);

                // The same JSON is read first as EdicaoPedidoConfigurarSeletores and used only
                // when that gives a non-null _registro; otherwise it is read again as
                // SeletorConfiguracaoBase. isNull is also true when the first result itself is
                // null.
                var isNull = classeConsulta?._registro == null;
                if (classeConsulta != null && !isNull)
                {
                    _viewModel.AtribuirConsulta(classeConsulta);
                }

                var classe = JsonConvert.DeserializeObject<SeletorConfiguracaoBase>(consultarOpcoes);
                if (classe != null && isNull)
                {
                    _viewModel.AtribuirConsulta(classe);
                }
            }

            _viewModel.AdicionarDados();
            RequireActivity().Title = titulo;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            return inflater.Inflate(R.Layout.componente_de_busca_layout, container, false);
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The provider is scoped to the activity, so this BaseViewModel is the activity-level
            // instance that carries the toolbar, search and save events used below.
            _baseViewModel = new ViewModelProvider(Activity).Get(Java.Lang.Class.FromType(typeof(BaseViewModel))) as BaseViewModel;
            _baseViewModel.ExibirToolbar(true);
            InicializarViews(view);
            ConfigurarViews();
            ConfigurarObserver();
        }

        public override void OnDestroyView()
        {
            // Salvar is only subscribed for MULTIPLE, but removing a handler that was never added
            // does nothing, so this line is fine for either type.
            _baseViewModel.ExecutarSalvar -= Salvar;
            base.OnDestroyView();
        }

        private void InicializarViews(View view)
        {
            _rvItens = view.FindViewById<RecyclerView>(R.Id.rv_lista_dados);
            _llSkeleton = view.FindViewById<LinearLayout>(R.Id.llSkeleton);
            _lvvEmptuList = view.FindViewById<ConstraintLayout>(R.Id.clEmpytList);
        }

        private void ConfigurarViews()
        {
            _adapter = new SearchListAdapter(_viewModel.BuscarLista(), Selecionar, _viewModel.TipoCampo);
            _rvItens.SetAdapter(_adapter);
            _baseViewModel.SearchAction += (s) =>
            {
                _adapter.Filtrar(s);
            };

            // Multiple choice waits for an explicit save from the activity; single choice returns
            // from Selecionar instead.
            if (_viewModel.TipoCampo == SelecionadorTipo.MULTIPLE)
            {
                _baseViewModel.ExecutarSalvar += Salvar;
            }
        }

        private void Selecionar(OptionModel item)
        {
            _viewModel.Selecionar(item);

            // The adapter gets the view model's list again after every selection, before a
            // single-choice save finishes the activity.
            _adapter.NotificarListaOriginal(_viewModel.BuscarLista());

            if (_viewModel.TipoCampo == SelecionadorTipo.SINGLE)
            {
                Salvar();
            }
        }

        private void Salvar()
        {
            var listaSelecionados = _viewModel.PegarItensSelecionados();
            Intent intent = new Intent();
            intent.PutExtra(ComponenteDeBuscaChave, JsonConvert.SerializeObject(listaSelecionados));
            // SelecionadorDeItensView.OnActivityResultSeletor reads the list only when the result
            // is Result.Ok.
            Activity.SetResult(Result.Ok, intent);

            Activity.Finish();
        }

        private void ConfigurarObserver()
        {
            // Both observers toggle the list. It is hidden while the skeleton shows and while the
            // empty message shows, so whichever value arrives last decides its visibility.
            _viewModel.ExibirShimmer.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<bool>(exibir =>
            {
                _llSkeleton.ExibirView(exibir);
                _rvItens.ExibirView(!exibir);
            }));

            _viewModel.ExibirMensagemDeTelaVazia.Observe(this, LiveDataObserverFactory.CreateLiveDataHolderObserver<bool>(exibir =>
            {
                _lvvEmptuList.ExibirView(exibir);
                _rvItens.ExibirView(!exibir);
            }));
        }
    }
}
