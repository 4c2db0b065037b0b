/*
 * Drives an agenda screen with two tabs: scheduled items (programados) and completed items
 * (realizados). Both lists are loaded through ListagemAgendaController using query filters cloned
 * from _filtroDaAgenda. The scheduled list merges on-time or future events with items from the
 * routes use case, and adds overdue events once the user asks for them through the overdue button.
 * Each list grows page by page: when the view recycles a row, its PaginacaoViewModel is told which
 * position is shown. The subjects tell the view which positions changed, were removed or were
 * appended, so it can refresh only those rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using ReactiveUI;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Clientes.Atendimentos.UI;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.UI.Navegacao;
using Core.Infraestrutura.Utils;
using Core.Roteirizacao.UseCases;

namespace Core.Agenda.UI
{
    public class ListagemAgendaViewModel : ReactiveObject, IAsyncInitialization
    {
        /// <summary>
        /// Page size for every controller query; a reload asks for max(this, rows already loaded),
        /// so a user who scrolled to 120 rows gets 120 back.
        /// </summary>
        public const int NumeroDeItensPorPagina = 50;

        /// <summary>
        /// Passed to both PaginacaoViewModel instances as their look-ahead.
        /// </summary>
        public const int LimiteParaCarregarMaisItens = 25;

        private bool _inicializado;
        private AbaDaListagemAgendaEnum _abaSelecionada;
        private ContextoDeExibicaoDaAgenda _contextoDeExibicao;
        /// <summary>
        /// Paging appends to these lists in place with AddRange, so the view learns of new rows
        /// only through the paginated subjects, not through property change.
        /// </summary>
        private List<ItemProgramadoAgendaViewState> _itensProgramados;
        private List<ItemRealizadoAgendaViewState> _itensRealizados;
        private readonly PaginacaoViewModel<ItemRealizadoAgendaViewState> _paginacaoDosItensRealizados;
        private readonly PaginacaoViewModel<ItemProgramadoAgendaViewState> _paginacaoDosItensProgramados;
        /// <summary>
        /// Position subjects fire after the list has changed, so the index refers to the list as it
        /// now stands.
        /// </summary>
        private readonly Subject<int> _itemProgramadoAtualizadoPorPosicao;
        private readonly Subject<int> _itemProgramadoRemovidoPorPosicao;
        private readonly Subject<ItemProgramadoAgendaViewState> _itemProgramadoRemovido;
        private readonly Subject<int> _itemRealizadoAtualizadoPorPosicao;
        /// <summary>
        /// Each event carries the page requested and the number of items the controller returned
        /// for it.
        /// </summary>
        private readonly Subject<PaginadoEvent> _itensRealizadosPaginados;
        private readonly Subject<PaginadoEvent> _itensProgramadosPaginados;
        private readonly Subject<string> _mensagensDeSucesso;
        private readonly Subject<string> _mensagensDeCarregamento;
        /// <summary>
        /// The user's filter as applied; queries never modify it and always work on clones or on it
        /// unchanged.
        /// </summary>
        private FiltroDaAgenda _filtroDaAgenda;
        /// <summary>
        /// Count of overdue events found by the last scheduled load, whether or not they are shown.
        /// </summary>
        private int _quantidadeDeItensAtrasados;

        /// <summary>
        /// Replaces the filter and reloads through AplicarFiltroAsync.
        /// </summary>
        public ReactiveCommand<FiltroDaAgenda, Unit> AplicarFiltroCommand;

        public ListagemAgendaParametros Parametros { get; }
        public NavegacaoService<DetalheAgendaParametros> NavegarParaDetalhe { get; }
        public NavegacaoService<EdicaoEventoParametros> NavegarParaEdicaoEvento { get; }
        public NavegacaoService<EdicaoResultadoAtendimentoParametros> NavegarParaEdicaoResultadoAtendimento { get; }

        public AbaDaListagemAgendaEnum AbaSelecionada
        {
            get => _abaSelecionada;
            private set => this.RaiseAndSetIfChanged(ref _abaSelecionada, value);
        }

        public ContextoDeExibicaoDaAgenda ContextoDeExibicao
        {
            get => _contextoDeExibicao;
            set => this.RaiseAndSetIfChanged(ref _contextoDeExibicao, value);
        }

        public IObservable<int> ItemProgramadoAtualizadoPorPosicao => _itemProgramadoAtualizadoPorPosicao;
        public IObservable<int> ItemProgramadoRemovidoPorPosicao => _itemProgramadoRemovidoPorPosicao;
        public IObservable<ItemProgramadoAgendaViewState> ItemProgramadoRemovido => _itemProgramadoRemovido;

        public IObservable<int> ItemRealizadoAtualizadoPorPosicao => _itemRealizadoAtualizadoPorPosicao;

        public IObservable<PaginadoEvent> ItensRealizadosPaginados => _itensRealizadosPaginados;
        public IObservable<PaginadoEvent> ItensProgramadosPaginados => _itensProgramadosPaginados;

        public IObservable<string> MensagensDeSucesso => _mensagensDeSucesso;
        public IObservable<string> MensagensDeCarregamento => _mensagensDeCarregamento;

        public List<ItemProgramadoAgendaViewState> ItensProgramados
        {
            get => _itensProgramados;
            private set
            {
                this.RaiseAndSetIfChanged(ref _itensProgramados, value);
                // Handing the new list to the paging view model keeps its position checks against
                // the list actually shown; assigning a new list is the only way Dados changes.
                _paginacaoDosItensProgramados.Dados = ItensProgramados;
            }
        }

        public int QuantidadeDeItensAtrasados
        {
            get => _quantidadeDeItensAtrasados;
            private set => this.RaiseAndSetIfChanged(ref _quantidadeDeItensAtrasados, value);
        }

        /// <summary>
        /// Number of route items mixed into ItensProgramados. Paging subtracts it so the next
        /// controller page is counted only over controller items.
        /// </summary>
        public int QuantidadeDeItensRoteiros { get; set; }
        /// <summary>
        /// End date already covered by route items; the next page's route query starts from here.
        /// </summary>
        public DateTime DataFimItensRoteiros { get; set; }

        public List<ItemRealizadoAgendaViewState> ItensRealizados
        {
            get => _itensRealizados;
            private set
            {
                this.RaiseAndSetIfChanged(ref _itensRealizados, value);
                // Same hand-off as for scheduled items, so realized paging works on the current
                // list.
                _paginacaoDosItensRealizados.Dados = ItensRealizados;
            }
        }

        public CheckInCheckOutViewModel CheckInCheckOutViewModel { get; }
        public EventosAtrasadosButtonViewModel BotaoDeEventosAtrasados { get; }
        private RealizarEventoViewModel RealizarEvento { get; }

        /// <summary>
        /// Started in the constructor; RealizarItemAsync awaits it. It never faults, because
        /// InitAsync catches and logs every exception.
        /// </summary>
        public Task Initialization { get; }

        public bool Inicializado
        {
            get => _inicializado;
            private set => this.RaiseAndSetIfChanged(ref _inicializado, value);
        }
        public FiltroDaAgenda Filtro => _filtroDaAgenda;

        /// <summary>
        /// Without a filter in the parameters the listing starts from FiltroDaAgenda.CriarFiltroInicial.
        /// A null check-in controller means the one from CheckInCheckOutControllerFactory.
        /// </summary>
        public ListagemAgendaViewModel(
            ListagemAgendaParametros parametros,
            NavegacaoService<DetalheAgendaParametros> navegarParaDetalhe,
            NavegacaoService<EdicaoEventoParametros> navegarParaEdicaoEvento,
            NavegacaoService<EdicaoResultadoAtendimentoParametros> navegarParaEdicaoResultadoAtendimento,
            CheckInCheckOutController checkInCheckOutController = null)
        {
            Parametros = parametros;
            NavegarParaDetalhe = navegarParaDetalhe;
            NavegarParaEdicaoEvento = navegarParaEdicaoEvento;
            NavegarParaEdicaoResultadoAtendimento = navegarParaEdicaoResultadoAtendimento;
            ContextoDeExibicao = parametros.ContextoDeExibicao;
            _filtroDaAgenda = parametros.FiltroInicial ?? FiltroDaAgenda.CriarFiltroInicial();

            _itemProgramadoAtualizadoPorPosicao = new Subject<int>();
            _itemProgramadoRemovidoPorPosicao = new Subject<int>();
            _itemProgramadoRemovido = new Subject<ItemProgramadoAgendaViewState>();
            _itemRealizadoAtualizadoPorPosicao = new Subject<int>();
            _itensRealizadosPaginados = new Subject<PaginadoEvent>();
            _itensProgramadosPaginados = new Subject<PaginadoEvent>();
            _mensagensDeSucesso = new Subject<string>();
            _mensagensDeCarregamento = new Subject<string>();

            // Paging starts once a shown row is within LimiteParaCarregarMaisItens of the end.
            _paginacaoDosItensProgramados = new PaginacaoViewModel<ItemProgramadoAgendaViewState>(LimiteParaCarregarMaisItens)
            {
                PaginarAsync = PaginarItensProgramadosEmDiaOuFuturosAsync
            };
            _paginacaoDosItensRealizados = new PaginacaoViewModel<ItemRealizadoAgendaViewState>(LimiteParaCarregarMaisItens)
            {
                PaginarAsync = PaginarItensRealizadosAsync
            };
            ItensProgramados = new List<ItemProgramadoAgendaViewState>();
            ItensRealizados = new List<ItemRealizadoAgendaViewState>();

            CheckInCheckOutViewModel = new CheckInCheckOutViewModel(checkInCheckOutController ?? CheckInCheckOutControllerFactory.Make());
            RealizarEvento = new RealizarEventoViewModel(CheckInCheckOutViewModel);
            // The screen's loading and success dialogs show the messages of the event completion flow.
            RealizarEvento.MensagensDeCarregamento.Subscribe(_mensagensDeCarregamento);
            RealizarEvento.MensagensDeSucesso.Subscribe(_mensagensDeSucesso);

            BotaoDeEventosAtrasados = new EventosAtrasadosButtonViewModel();
            // The overdue button is only offered on the tab this listing shows.
            this.WhenAnyValue(vm => vm.AbaSelecionada)
                .BindTo(BotaoDeEventosAtrasados, botao => botao.AbaSelecionada);
            // WhenAnyValue also emits the current value at subscription; the Where keeps only
            // true, so a reload runs each time the flag turns true.
            BotaoDeEventosAtrasados.WhenAnyValue(botao => botao.UsuarioSolicitouOsEventosAtrasados)
                .Where(solicitou => solicitou)
                .Subscribe(AoSolicitarEventosAtrasados);

            AplicarFiltroCommand = ReactiveCommand.CreateFromTask<FiltroDaAgenda>(AplicarFiltroAsync);

            // Loading starts during construction and is not awaited here; callers that need loaded
            // data await Initialization.
            Initialization = InitAsync();
        }

        /// <summary>
        /// Rows start as placeholders until NotificarViewModelReciclada binds a state. A row
        /// reporting an update by id triggers a refetch of that one event; the returned task is not
        /// awaited.
        /// </summary>
        public ItemProgramadoAgendaViewModel CriarItemProgramadoViewModel()
        {
            var itemViewModel = new ItemProgramadoAgendaViewModel();
            itemViewModel.AtualizarEstadoParaPlaceholder();
            itemViewModel.Sumario.ContextoDeExibicao = ContextoDeExibicao;
            itemViewModel.ItemAtualizadoPorId.Subscribe((int idDoItem) => NotificarItemProgramadoAtualizadoAsync(idDoItem));
            return itemViewModel;
        }

        /// <summary>
        /// Realized rows get the detail navigation and no update subscription, so they change only
        /// through reloads or NotificarItemRealizadoAtualizadoAsync.
        /// </summary>
        public ItemRealizadoAgendaViewModel CriarItemRealizadoViewModel()
        {
            var itemViewModel = new ItemRealizadoAgendaViewModel();
            itemViewModel.AtualizarEstadoParaPlaceholder();
            itemViewModel.Sumario.ContextoDeExibicao = ContextoDeExibicao;
            itemViewModel.NavegarParaDetalhe = NavegarParaDetalhe;
            return itemViewModel;
        }

        /// <summary>
        /// Reloads everything the current context shows.
        /// </summary>
        public async Task NotificarAoRetornarDoDetalheAsync(DetalheAgendaParametros parametros)
        {
            await LoadDataAsync();
        }

        /// <summary>
        /// Only the scheduled list and the overdue count can change after editing an event, so
        /// realized items are not reloaded.
        /// </summary>
        public async Task NotificarAoRetornarDaEdicaoEvento()
        {
            await CarregarItensProgramadosAsync();
            AtualizarContadorDeEventosDeAtrasados();
        }

        public async Task NotificarAoRetornarDaEdicaoAtendimento()
        {
            await CarregarItensRealizadosAsync();
        }

        public async Task NotificarAoRetornarDaEdicaoResultadoAtendimento()
        {
            await LoadDataAsync();
        }

        /// <summary>
        /// The binding set up in the constructor forwards the new tab to the overdue button.
        /// </summary>
        public void NotificarAbaSelecionada(AbaDaListagemAgendaEnum abaSelecionada)
        {
            AbaSelecionada = abaSelecionada;
        }

        /// <summary>
        /// The event is fetched before its position is looked up. If the id is no longer listed,
        /// nothing changes. The fetched state knows nothing of date grouping, so the old row's
        /// header flag is carried over. A completed or deleted event leaves the scheduled list; any
        /// other change replaces the row in place.
        /// </summary>
        public async Task NotificarItemProgramadoAtualizadoAsync(int idDoEvento)
        {
            var itemAtualizado = await ListagemAgendaController.ObterItemProgramadoAsync(idDoEvento);
            var posicao = ItensProgramados.FindIndex(item => item.Sumario.Id == idDoEvento);
            if (posicao == -1)
                return;
            itemAtualizado.Sumario.EhHeader = ItensProgramados[posicao].Sumario.EhHeader;
            if (itemAtualizado.Realizado || itemAtualizado.Excluido)
                await RemoverItemProgramadoRealizadoAsync(posicao, itemAtualizado);
            else
            {
                ItensProgramados[posicao] = itemAtualizado;
                _itemProgramadoAtualizadoPorPosicao.OnNext(posicao);
            }
        }

        /// <summary>
        /// Order matters: the removed item is announced while still listed, then removed, then its
        /// old position is announced, and only then is the header fixed on the row that slid into
        /// that position. If the event produced an attendance, only that realized row is refreshed
        /// and result registration may follow. Otherwise both lists reload.
        /// </summary>
        private async Task RemoverItemProgramadoRealizadoAsync(int posicao, ItemProgramadoAgendaViewState itemRemovido)
        {
            _itemProgramadoRemovido.OnNext(itemRemovido);
            ItensProgramados.RemoveAt(posicao);
            _itemProgramadoRemovidoPorPosicao.OnNext(posicao);
            AtualizarFlagDeHeaderDoItemQueFicouNoLugarDoRemovido(posicao, itemRemovido);

            if (itemRemovido.IdDoAtendimento != null)
            {
                var idDoAtendimento = itemRemovido.IdDoAtendimento.GetValueOrDefault();
                await NotificarItemRealizadoAtualizadoAsync(idDoAtendimento);
                await RegistrarAtendimentoSeNecessario(idDoAtendimento);
            }
            else
            {
                await LoadDataAsync();
            }
        }

        /// <summary>
        /// Does nothing when the attendance already has a registered result. Otherwise it waits two
        /// seconds, then opens result editing in registration mode.
        /// </summary>
        private async Task RegistrarAtendimentoSeNecessario(int atendimentoId)
        {
            if (await ListagemAgendaController.PossuiRegistroDeResultadoAtendimentoAsync(atendimentoId))
                return;

            await Task.Delay(TimeSpan.FromSeconds(2));
            var parametros = EdicaoResultadoAtendimentoParametros.MakeRegistrarResultadoAtendimento(atendimentoId);
            await NavegarParaEdicaoResultadoAtendimento.NavegarAsync(parametros);
        }

        /// <summary>
        /// When a header row is removed, the row now at its position becomes the header. Example:
        /// [A header Mon, B Mon, C header Tue]; removing A at 0 makes B the header at 0. If C is
        /// the row that moved up, it was already a header, and setting the flag again changes
        /// nothing. Removing the last row finds no row and leaves things as they are.
        /// </summary>
        private void AtualizarFlagDeHeaderDoItemQueFicouNoLugarDoRemovido(int posicaoDoItemRemovido, ItemProgramadoAgendaViewState itemRemovido)
        {
            if (itemRemovido.Sumario.EhHeader == false)
                return;

            var itemQueFicouNoLugarDoRemovido = ItensProgramados.ElementAtOrDefault(posicaoDoItemRemovido);
            if (itemQueFicouNoLugarDoRemovido == null)
                return;

            itemQueFicouNoLugarDoRemovido.Sumario.EhHeader = true;
            _itemProgramadoAtualizadoPorPosicao.OnNext(posicaoDoItemRemovido);
        }

        /// <summary>
        /// Mirrors the scheduled update for the realized list, matching Sumario.Id against the
        /// attendance id. No removal is needed here.
        /// </summary>
        public async Task NotificarItemRealizadoAtualizadoAsync(int idDoAtendimento)
        {
            var itemAtualizado = await ListagemAgendaController.ObterItemRealizadoAsync(idDoAtendimento);
            var posicao = ItensRealizados.FindIndex(item => item.Sumario.Id == idDoAtendimento);
            if (posicao == -1)
                return;
            itemAtualizado.Sumario.EhHeader = ItensRealizados[posicao].Sumario.EhHeader;
            ItensRealizados[posicao] = itemAtualizado;
            _itemRealizadoAtualizadoPorPosicao.OnNext(posicao);
        }

        /// <summary>
        /// The paging view model is told of the shown position first, which may start loading the
        /// next page. A position past the end of the list, for example after the list shrank, gets
        /// a placeholder.
        /// </summary>
        public void NotificarViewModelReciclada(ItemProgramadoAgendaViewModel viewModel, int position)
        {
            NotificarItemProgramadoReciclado(position);
            var itemViewState = ItensProgramados.ElementAtOrDefault(position);
            if (itemViewState != null)
                viewModel.AtualizarViewState(itemViewState);
            else
                viewModel.AtualizarEstadoParaPlaceholder();
        }

        public void NotificarViewModelReciclada(ItemRealizadoAgendaViewModel viewModel, int position)
        {
            NotificarItemRealizadoReciclado(position);
            var itemViewState = ItensRealizados.ElementAtOrDefault(position);
            if (itemViewState != null)
                viewModel.AtualizarViewState(itemViewState);
            else
                viewModel.AtualizarEstadoParaPlaceholder();
        }

        public void NotificarItemRealizadoReciclado(int position)
        {
            // The paging task is handed to TaskExceptions.TentarExecutar rather than awaited, so
            // recycling stays synchronous.
            TaskExceptions.TentarExecutar(_paginacaoDosItensRealizados.AoExibirItemAsync(position));
        }

        public void NotificarItemProgramadoReciclado(int position)
        {
            TaskExceptions.TentarExecutar(_paginacaoDosItensProgramados.AoExibirItemAsync(position));
        }

        /// <summary>
        /// Marks the first summary of each calendar date as a header. Example: 1st 09:00, 1st
        /// 14:00, 2nd 08:00 marks rows 0 and 2. Flags are only ever set to true, never cleared.
        /// </summary>
        private void AtualizarFlagDosHeaders(IEnumerable<ItemSumarioAgendaViewState> sumarios)
        {
            var grupos = sumarios.GroupBy(sumario => sumario.Horario.Date);
            foreach (var sumariosDaData in grupos)
                sumariosDaData.First().EhHeader = true;
        }

        /// <summary>
        /// The tab is chosen before loading: client detail opens on Realizados, every other context
        /// on Programados. Inicializado turns true only after the first load succeeds.
        /// </summary>
        private async Task InitAsync()
        {
            try
            {
                AbaSelecionada = Parametros.ContextoDeExibicao == ContextoDeExibicaoDaAgenda.DetalheCliente
                    ? AbaDaListagemAgendaEnum.Realizados
                    : AbaDaListagemAgendaEnum.Programados;

                await LoadDataAsync();

                Inicializado = true;
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(exception);
            }
        }

        /// <summary>
        /// Ignored until the first load has succeeded, so a call during startup or after a failed
        /// start loads nothing.
        /// </summary>
        public async Task ReloadDataAsync()
        {
            if (Inicializado == false)
                return;

            await LoadDataAsync();
        }

        /// <summary>
        /// Scheduled items and the overdue count are loaded only in the Agenda context; realized
        /// items load in every context.
        /// </summary>
        private async Task LoadDataAsync()
        {
            if (Parametros.ContextoDeExibicao == ContextoDeExibicaoDaAgenda.Agenda)
            {
               await CarregarItensProgramadosAsync();
               AtualizarContadorDeEventosDeAtrasados();
            }

            await CarregarItensRealizadosAsync();
        }

        /// <summary>
        /// While the user has asked for overdue events, the button count stays as
        /// CarregarItensProgramadosAtrasadosAsync left it, which is zero.
        /// </summary>
        private void AtualizarContadorDeEventosDeAtrasados()
        {
            if (BotaoDeEventosAtrasados.UsuarioSolicitouOsEventosAtrasados)
                return;

            BotaoDeEventosAtrasados.Quantidade = QuantidadeDeItensAtrasados;
        }

        /// <summary>
        /// Runs after the flag turned true, so the reload includes overdue events; the count is
        /// zeroed afterwards.
        /// </summary>
        private async Task CarregarItensProgramadosAtrasadosAsync()
        {
            await CarregarItensProgramadosAsync();
            BotaoDeEventosAtrasados.Quantidade = 0;
        }

        /// <summary>
        /// Overdue events are always fetched in full so their count stays current. On-time and
        /// future events come one page, of at least NumeroDeItensPorPagina rows, at a time. Route
        /// items are added and the result sorted by date. When overdue events are requested, they
        /// are put in front of that sorted list.
        /// </summary>
        private async Task CarregarItensProgramadosAsync()
        {
            // _itensProgramados is never null here, because the constructor sets an empty list
            // before InitAsync runs.
            var paginacaoInicial = Paginacao.MakePaginaInicial(Math.Max(NumeroDeItensPorPagina, _itensProgramados.Count));
            var paginacaoInfinita = Paginacao.MakeInfinito();
            var filtroParaConsultaDeEventosAtrasados = await ObterFiltroParaConsultaDeEventosAtrasados();
            var atrasados = await ListagemAgendaController.ObterItensProgramadosAsync(paginacaoInfinita, filtroParaConsultaDeEventosAtrasados);
            QuantidadeDeItensAtrasados = atrasados.Count;

            var programados = await CarregarItensProgramadosEmDiaOuFuturos(paginacaoInicial);
            var itensRoteiros = await CarregarItensRoteiros(programados);
            var emDiaOuFuturosEProgramadosEmRoteiros = programados.Concat(itensRoteiros).OrdenarPorData().ToList();

            if (BotaoDeEventosAtrasados.UsuarioSolicitouOsEventosAtrasados)
            {
                var listaDeProgramdosAtrasados = atrasados.Concat(emDiaOuFuturosEProgramadosEmRoteiros).ToList();
                AtualizarItensProgramados(listaDeProgramdosAtrasados);
            }
            else
            {
                AtualizarItensProgramados(emDiaOuFuturosEProgramadosEmRoteiros);
            }
        }

        /// <summary>
        /// No route items are loaded for an overdue-only filter. If the event page came back full,
        /// for example 50 of 50 with the last event on the 12th, routes are capped at the 12th.
        /// That way no route item lands past the loaded events; otherwise the filter's own end date
        /// is used.
        /// </summary>
        private async Task<List<ItemProgramadoAgendaViewState>> CarregarItensRoteiros(List<ItemProgramadoAgendaViewState> programados)
        {
            if ((await ObterFiltroParaConsulta()).EhFiltroDeEventosAtrasados)
                return new List<ItemProgramadoAgendaViewState>();

            var filtroParaConsultaDeEventosEmDiaOuFuturosClonado = (await ObterFiltroParaConsultaDeEventosEmDiaOuFuturos()).Clonar();
            if (programados.Count == Math.Max(NumeroDeItensPorPagina, _itensProgramados.Count))
                filtroParaConsultaDeEventosEmDiaOuFuturosClonado.DataFim = programados.Last().Sumario.Horario.Date;

            // DataFim is read with .Value, so it must be set by this point.
            DataFimItensRoteiros = filtroParaConsultaDeEventosEmDiaOuFuturosClonado.DataFim.Value;
            // The use case runs synchronously on the calling thread.
            var items =  ObterItensProgramadosDosRoteirosUseCaseFactory.Make().Executar(filtroParaConsultaDeEventosEmDiaOuFuturosClonado);
            QuantidadeDeItensRoteiros = items.Count;
            return items;
        }

        /// <summary>
        /// An overdue-only filter yields no on-time or future events, so the controller is not
        /// queried.
        /// </summary>
        private async Task<List<ItemProgramadoAgendaViewState>> CarregarItensProgramadosEmDiaOuFuturos(Paginacao paginacao)
        {
            if ((await ObterFiltroParaConsulta()).EhFiltroDeEventosAtrasados)
                return new List<ItemProgramadoAgendaViewState>();

            var paginacaoParaCarregarEventosEmDiaOuFuturos = paginacao;
            var filtroParaConsultaDeEventosEmDiaOuFuturos = await ObterFiltroParaConsultaDeEventosEmDiaOuFuturos();
            var itensProgramados = await ListagemAgendaController.ObterItensProgramadosAsync(paginacaoParaCarregarEventosEmDiaOuFuturos, filtroParaConsultaDeEventosEmDiaOuFuturos);
            return itensProgramados;
        }

        private void AtualizarItensProgramados(List<ItemProgramadoAgendaViewState> programados)
        {
            // Headers are set before the list is assigned, so the property change already carries
            // correct flags.
            AtualizarFlagDosHeaders(programados.Select(p => p.Sumario));
            ItensProgramados = programados;
        }

        private async Task CarregarItensRealizadosAsync()
        {
            // Uses the same size rule as scheduled items, keeping as many realized rows as were
            // already loaded.
            var paginacaoInicial = Paginacao.MakePaginaInicial(Math.Max(NumeroDeItensPorPagina, ItensRealizados.Count));
            var filtro = await ObterFiltroParaConsulta();
            var itens = await ListagemAgendaController.ObterItensRealizadosAsync(paginacaoInicial, filtro);
            AtualizarFlagDosHeaders(itens.Select(r => r.Sumario));
            ItensRealizados = itens;
        }

        /// <summary>
        /// In client detail, or when responsible ids are given, the filter is used as is. Otherwise
        /// a clone gets the ids of the available collaborators, fetched through AppTask.Run. An
        /// empty id list counts as none given.
        /// </summary>
        private async Task<FiltroDaAgenda> ObterFiltroParaConsulta()
        {
            if (ContextoDeExibicao == ContextoDeExibicaoDaAgenda.DetalheCliente)
                return _filtroDaAgenda;

            if (_filtroDaAgenda.IdDosResponsaveis != null && _filtroDaAgenda.IdDosResponsaveis.Any())
                return _filtroDaAgenda;

            var cloneDoFiltro = _filtroDaAgenda.Clonar();
            cloneDoFiltro.IdDosResponsaveis = await AppTask.Run(() => ColaboradorService
                .ObterColaboradoresDisponiveis()
                .Select(c => c.ID)
                .ToList());

            return cloneDoFiltro;
        }

        /// <summary>
        /// Only the end date is overridden; the start date and the other criteria come from the
        /// query filter.
        /// </summary>
        private async Task<FiltroDaAgenda> ObterFiltroParaConsultaDeEventosAtrasados()
        {
            var cloneDoFiltro = (await ObterFiltroParaConsulta()).Clonar();
            cloneDoFiltro.DataFim = AgendaService.DataMaximaParaFiltrarEventosAtrasados;
            return cloneDoFiltro;
        }

        /// <summary>
        /// Always returns a fresh clone, so callers such as paging can change its dates. A start
        /// date before today is raised to AgendaService.DataMinimaParaFiltrarEventosEmDiaOuFuturos.
        /// </summary>
        private async Task<FiltroDaAgenda> ObterFiltroParaConsultaDeEventosEmDiaOuFuturos()
        {
            var filtro = await ObterFiltroParaConsulta();
            filtro = filtro.Clonar();
            if (filtro.DataInicio < DateTime.Today)
                filtro.DataInicio = AgendaService.DataMinimaParaFiltrarEventosEmDiaOuFuturos;
            return filtro;
        }

        public async Task PaginarItensRealizadosAsync()
        {
            // A null page means there is nothing more to request.
            var proximaPagina = Paginacao.MakeProximaPaginaParaCarregamento(NumeroDeItensPorPagina, ItensRealizados);
            if (proximaPagina == null)
                return;

            var filtro = await ObterFiltroParaConsulta();
            var itens = await ListagemAgendaController.ObterItensRealizadosAsync(proximaPagina, filtro);
            // Flags are set on the new items alone before they are appended.
            AtualizarFlagDosHeaders(itens.Select(i => i.Sumario));

            if (itens.None())
                return;

            ItensRealizados.AddRange(itens);
            var paginadoEvent = new PaginadoEvent(proximaPagina, itens.Count);
            _itensRealizadosPaginados.OnNext(paginadoEvent);
        }

        /// <summary>
        /// The offset counts only controller items. Example: 130 rows shown, 20 from routes and 10
        /// overdue shown, gives 100 as the count passed to Paginacao.
        /// </summary>
        private async Task PaginarItensProgramadosEmDiaOuFuturosAsync()
        {
            if ((await ObterFiltroParaConsulta()).EhFiltroDeEventosAtrasados)
                return;

            var quantidadeDeItensProgramados = (ItensProgramados.Count - QuantidadeDeItensRoteiros -
                (BotaoDeEventosAtrasados.UsuarioSolicitouOsEventosAtrasados ? QuantidadeDeItensAtrasados : 0));
            var proximaPagina = Paginacao.MakeProximaPaginaParaCarregamento(NumeroDeItensPorPagina, quantidadeDeItensProgramados);
            if (proximaPagina == null)
                return;

            var filtro = await ObterFiltroParaConsultaDeEventosEmDiaOuFuturos();
            var itens = await ListagemAgendaController.ObterItensProgramadosAsync(proximaPagina, filtro);
            // Route items for this page start where the previous route query ended. They end at
            // the last event's date when the page is full, otherwise at the filter's end date.
            // DataFim must have a value for the .Value read below.
            filtro.DataInicio = DataFimItensRoteiros;
            if (itens.Count == NumeroDeItensPorPagina)
                filtro.DataFim = itens.Last().Sumario.Horario.Date;
            DataFimItensRoteiros = filtro.DataFim.Value;
            var itensRoteiros = ObterItensProgramadosDosRoteirosUseCaseFactory.Make().Executar(filtro);
            QuantidadeDeItensRoteiros += itensRoteiros.Count;
            // Route items are sorted together with this page only; earlier rows are not re-sorted.
            var emDiaOuFuturosEProgramadosEmRoteiros = itens.Concat(itensRoteiros).OrdenarPorData().ToList();

            AtualizarFlagDosHeaders(emDiaOuFuturosEProgramadosEmRoteiros.Select(i => i.Sumario));

            if (emDiaOuFuturosEProgramadosEmRoteiros.None())
                return;

            ItensProgramados.AddRange(emDiaOuFuturosEProgramadosEmRoteiros);

            var paginadoEvent = new PaginadoEvent(proximaPagina, itens.Count);
            _itensProgramadosPaginados.OnNext(paginadoEvent);
        }

        /// <summary>
        /// The filter is replaced before reloading, so every query built during the reload uses it.
        /// </summary>
        private async Task AplicarFiltroAsync(FiltroDaAgenda filtro)
        {
            _filtroDaAgenda = filtro;
            await LoadDataAsync();
        }

        /// <summary>
        /// Waits for startup, and does nothing without a dialog. An event with no client (null or
        /// 0), or a visit when check-in/out is available, goes through the confirmation dialog.
        /// Every other event opens result editing with the event.
        /// </summary>
        public async Task RealizarItemAsync(ItemProgramadoAgendaViewState item, IDialogView dialogView)
        {
            await Initialization;

            if (dialogView == null)
                return;

            var possuiClienteVinculado = (item.Sumario.IdDoCliente == null || item.Sumario.IdDoCliente == 0) == false;

            if (possuiClienteVinculado == false)
            {
                await RealizarItemComFluxoDeDialogDeConfirmacao(item, dialogView);
                return;
            }

            if (item.Sumario.Tipo == TiposDeEventoEnum.Visita &&
                await AppTask.Run(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut))
            {
                await RealizarItemComFluxoDeDialogDeConfirmacao(item, dialogView);
                return;
            }

            await RealizarItemComFluxoDeResultadoAtendimento(item);
        }

        /// <summary>
        /// After confirmation the lists reload. For an event with a positive id, it is refetched,
        /// and if it is now completed with an attendance, result registration may open.
        /// </summary>
        private async Task RealizarItemComFluxoDeDialogDeConfirmacao(ItemProgramadoAgendaViewState item, IDialogView dialogView)
        {
            await RealizarEvento.RealizarComConfirmacaoAsync(item, dialogView);
            await ReloadDataAsync();

            if (item.Sumario.Id > 0)
            {
                var itemRealizado = await ListagemAgendaController.ObterItemProgramadoAsync(item.Sumario.Id);
                if (itemRealizado.Realizado && itemRealizado.IdDoAtendimento != null)
                {
                    var idDoAtendimento = itemRealizado.IdDoAtendimento.GetValueOrDefault();
                    await RegistrarAtendimentoSeNecessario(idDoAtendimento);
                }
            }
        }

        private async Task RealizarItemComFluxoDeResultadoAtendimento(ItemProgramadoAgendaViewState item)
        {
            await NavegarParaEdicaoResultadoAtendimento.NavegarAsync(EdicaoResultadoAtendimentoParametros.MakeRealizarEvento(item));
        }

        /// <summary>
        /// Only true in client detail on the Realizados tab, when the initial filter names at least
        /// one client; a missing initial filter gives false.
        /// </summary>
        public bool PodeRegistrarAtendimento()
        {
            if (ContextoDeExibicao == ContextoDeExibicaoDaAgenda.DetalheCliente && AbaSelecionada == AbaDaListagemAgendaEnum.Realizados)
                return Parametros.FiltroInicial?.IdDosClientes.Any() == true;

            return false;
        }

        /// <summary>
        /// Expects PodeRegistrarAtendimento to be true. Without an initial filter or client ids,
        /// the member access or First throws. A null first id yields null parameters.
        /// </summary>
        public EdicaoAtendimentoParametros CriarParametrosParaRegistrarAtendimento()
        {
            var idDoCliente = Parametros.FiltroInicial.IdDosClientes.First();
            return idDoCliente != null ? EdicaoAtendimentoParametros.MakeCadastro(idDoCliente.Value) : null;
        }

        /// <summary>
        /// The reload after deleting is skipped if startup has not finished.
        /// </summary>
        public async Task ExcluirEventoAsync(int eventoId)
        {
            await ListagemAgendaController.ExcluirItemProgramadoAsync(eventoId);
            await ReloadDataAsync();
        }

        /// <summary>
        /// The value is always true because of the constructor's Where and is not used; the load
        /// runs without being awaited.
        /// </summary>
        private void AoSolicitarEventosAtrasados(bool value)
        {
            TaskExceptions.TentarExecutar(CarregarItensProgramadosAtrasadosAsync());
        }
    }
}
