/*
 * Drives the detail screen of one agenda item, which is either an event or an attendance, and
 * decides which actions its two buttons offer. The constructor starts InitAsync, which shows a
 * placeholder, waits for the event-completion helper, caches the check-in/check-out access flag
 * and then loads the item through DetalheAgendaController into the observable properties via
 * AtualizarViewState. Reactive subscriptions rebuild the title bar and reconfigure both buttons
 * whenever the relevant properties change. Button handlers await Initialization first, then either
 * confirm completion in a dialog or navigate to result editing or client detail. After a dialog
 * completion, and through the Notificar and edit-return hooks, the data is reloaded so the buttons
 * follow the new state.
 */
using System;
using System.Linq;
using System.Reactive.Subjects;
using System.Reactive.Linq;
using System.Reactive.Disposables;
using System.Threading.Tasks;
using ReactiveUI;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.UI.Navegacao;
using Core.Infraestrutura.Utils;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Clientes.Atendimentos.UI;

namespace Core.Agenda.UI
{
    public sealed partial class DetalheAgendaViewModel : ReactiveObject, IAsyncInitialization
    {
        private readonly Subject<string> _mensagensDeCarregamento = new Subject<string>();

        private readonly Subject<string> _mensagensDeSucesso = new Subject<string>();

        /// <summary>
        /// Emits the Id of an item right after it is completed through the confirmation dialog,
        /// before the screen reloads.
        /// </summary>
        private readonly Subject<int> _itemRealizado = new Subject<int>();

        private bool _inicializado;

        DetalheAgendaModelEnum _model = DetalheAgendaModelEnum.Evento;

        private DateTime _horario;

        private bool _realizado;

        private SituacaoDaVisita? _situacaoDaVisita;

        /// <summary>
        /// Starts true, but InitAsync immediately applies the placeholder state, whose Editavel
        /// defaults to false, so it reads false until real data arrives.
        /// </summary>
        private bool _editavel = true;

        private ItemRealizadoAgendaViewState _itemRealizadoViewState;

        private bool _excluido;

        public BarraDeTituloViewModel BarraDeTitulo { get; } = new BarraDeTituloViewModel();
        /// <summary>
        /// Both buttons start hidden with empty text; the BindBotoes subscription sets their text
        /// and action or deactivates them.
        /// </summary>
        public BotaoViewModel BotaoPrimario { get; } = new BotaoViewModel(string.Empty) { Visivel = false };
        public BotaoViewModel BotaoSecundario { get; } = new BotaoViewModel(string.Empty) { Visivel = false };
        public ResultadoViewModel Resultado { get; } = new ResultadoViewModel();
        public CampoDetalheViewModel Detalhes { get; } = new CampoDetalheViewModel("Detalhes", "") { IconeVisivel = false };
        public CampoDetalheViewModel Cliente { get; } = new CampoDetalheViewModel("Cliente", "");
        /// <summary>
        /// The same field and formatter serve both CPF and CNPJ; only the label changes with the
        /// person type.
        /// </summary>
        public CampoDetalheViewModel Cnpj { get; } = new CampoDetalheViewModel("CNPJ", "") { Conversor = Formatacao.CpfCnpj };
        public CampoDetalheViewModel Responsavel { get; } = new CampoDetalheViewModel("Responsável", "");
        public DetalheAgendaCampoTipoViewModel Tipo { get; } = new DetalheAgendaCampoTipoViewModel(TiposDeEventoEnum.Outros);
        public CampoDetalheViewModel Roteiro { get; } = new CampoDetalheViewModel("Roteiro", "");
        public CampoDetalheViewModel Telefone { get; } = new CampoDetalheViewModel("Telefone", "");
        public CampoDetalheViewModel Endereco { get; } = new CampoDetalheViewModel("Endereço Principal", "");

        /// <summary>
        /// Convenience constructor that builds its own RealizarEventoViewModel with a
        /// check-in/check-out helper; the other overload lets a caller supply one.
        /// </summary>
        public DetalheAgendaViewModel(
            DetalheAgendaParametros argumentosDaNavegacao,
            NavegacaoService<EdicaoResultadoAtendimentoParametros> navegarParaEdicaoResultadoAtendimento,
            NavegacaoService<int> navegarParaDetalheCliente) : this(argumentosDaNavegacao, navegarParaEdicaoResultadoAtendimento, navegarParaDetalheCliente, new RealizarEventoViewModel(
                CheckInCheckOutViewModel.Make()))
        {
        }

        public DetalheAgendaViewModel(
            DetalheAgendaParametros argumentosDaNavegacao,
            NavegacaoService<EdicaoResultadoAtendimentoParametros> navegarParaEdicaoResultadoAtendimento,
            NavegacaoService<int> navegarParaDetalheCliente,
            RealizarEventoViewModel realizarEvento)
        {
            ArgumentosDaNavegacao = argumentosDaNavegacao;
            NavegarParaEdicaoResultadoAtendimento = navegarParaEdicaoResultadoAtendimento;
            NavegarParaDetalheCliente = navegarParaDetalheCliente;
            RealizarEvento = realizarEvento;

            InitBindings();

            // Loading starts here, so construction returns before data arrives; handlers await
            // Initialization, and ReloadDataAsync checks Inicializado, so neither acts on
            // placeholder data.
            Initialization = InitAsync();
        }

        public Task Initialization { get; }

        public bool Inicializado
        {
            get => _inicializado;
            private set => this.RaiseAndSetIfChanged(ref _inicializado, value);
        }

        public NavegacaoService<EdicaoResultadoAtendimentoParametros> NavegarParaEdicaoResultadoAtendimento { get; }

        public NavegacaoService<int> NavegarParaDetalheCliente { get; }

        /// <summary>
        /// Must be set by the view before the buttons do anything: RealizarEventoAsync and
        /// ApenasMarcarComoRealizadoAsync return silently while it is null.
        /// </summary>
        public IDialogView DialogView { get; set; }

        public DetalheAgendaParametros ArgumentosDaNavegacao { get; }

        /// <summary>
        /// Zero while the placeholder is shown.
        /// </summary>
        public int Id { get; private set; }

        public DetalheAgendaModelEnum Model
        {
            get => _model;
            private set => this.RaiseAndSetIfChanged(ref _model, value);
        }

        /// <summary>
        /// Zero when the item has no client, because the view state maps a null client id to 0;
        /// RealizarEventoAsync uses that to choose the dialog flow.
        /// </summary>
        public int ClienteId { get; private set; }

        public DateTime Horario
        {
            get => _horario;
            private set => this.RaiseAndSetIfChanged(ref _horario, value);
        }

        public bool Realizado
        {
            get => _realizado;
            private set => this.RaiseAndSetIfChanged(ref _realizado, value);
        }

        public SituacaoDaVisita? SituacaoDaVisita
        {
            get => _situacaoDaVisita;
            private set => this.RaiseAndSetIfChanged(ref _situacaoDaVisita, value);
        }

        public bool Editavel
        {
            get => _editavel;
            private set => this.RaiseAndSetIfChanged(ref _editavel, value);
        }

        public bool Excluido
        {
            get => _excluido;
            private set => this.RaiseAndSetIfChanged(ref _excluido, value);
        }

        public RealizarEventoViewModel RealizarEvento { get; }

        /// <summary>
        /// Plain property that raises no change notification, so setting it does not reconfigure
        /// the buttons by itself; InitAsync sets it before the first data load for that reason.
        /// </summary>
        public bool PossuiAcessoCheckIn { get; set; }

        public IObservable<string> MensagensDeCarregamento => _mensagensDeCarregamento;

        public IObservable<string> MensagensDeSucesso => _mensagensDeSucesso;

        public IObservable<int> ItemRealizado => _itemRealizado;

        /// <summary>
        /// Loaded only for attendances in LoadDataAsync and never cleared, so it keeps its last
        /// value when a reload returns an event.
        /// </summary>
        public ItemRealizadoAgendaViewState ItemRealizadoViewState
        {
            get => _itemRealizadoViewState;
            private set => this.RaiseAndSetIfChanged(ref _itemRealizadoViewState, value);
        }

        /// <summary>
        /// Copies every field of the view state onto the bound properties; a null view state is
        /// replaced by the placeholder. Changing Realizado, Tipo.Tipo or SituacaoDaVisita here
        /// re-runs the button logic in BindBotoes.
        /// </summary>
        public void AtualizarViewState(DetalheAgendaViewState viewState)
        {
            if (viewState is null)
            {
                AtualizarEstadoParaPlaceholder();
                return;
            }

            Id = viewState.Id;
            Resultado.AtualizarViewState(viewState.Resultado);
            Model = viewState.Model;
            Horario = viewState.Horario;
            Detalhes.Valor = viewState.Detalhes;
            ClienteId = viewState.ClienteId;
            Cliente.Valor = viewState.Cliente;
            // Example: EhPessoaFisica true sets the label to CPF, while the value still goes
            // through the same CPF/CNPJ formatter.
            Cnpj.Nome = viewState.EhPessoaFisica ? "CPF" : "CNPJ";
            Cnpj.Valor = viewState.Cnpj;
            Responsavel.Valor = viewState.Responsavel;
            Tipo.Tipo = viewState.Tipo;
            Roteiro.Valor = viewState.Roteiro;
            Telefone.Valor = viewState.Telefone;
            Endereco.Valor = viewState.Endereco;
            Realizado = viewState.Realizado;
            SituacaoDaVisita = viewState.SituacaoDaVisita;
            Editavel = viewState.Editavel;
            Excluido = viewState.Excluido;
        }

        public void AtualizarEstadoParaPlaceholder() => AtualizarViewState(DetalheAgendaViewState
            .CreatePlaceholder());

        private void BindBarraDeTitulo()
        {
            // The title is recomputed whenever either the client field value or the type field
            // value changes.
            this
                .WhenAnyValue(vm => vm.Cliente.Valor, vm => vm.Tipo.Valor)
                .Select(args =>
                {
                    var (tipo, cliente) = args;
                    return $"{cliente} para {tipo}";
                })
                .BindTo(BarraDeTitulo, vm => vm.Titulo);

            // The subtitle follows Horario, written out in words by PorExtenso.
            this
                .WhenAnyValue(vm => vm.Horario)
                .Select(DateTimeExtensions.PorExtenso)
                .BindTo(BarraDeTitulo, vm => vm.Subtitulo);
        }

        private void BindBotoes()
        {
            // WhenAnyValue emits the current values on subscription and again on every change, so
            // the buttons are configured from the start and after every AtualizarViewState. A
            // completed item disables both buttons whatever its type; only uncompleted visits can
            // get the check-in/check-out layout.
            this
                .WhenAnyValue(
                    vm => vm.Realizado,
                    vm => vm.Tipo.Tipo,
                    vm => vm.SituacaoDaVisita)
                .Subscribe(valores =>
                {
                    var (realizado, tipo, situacaoDaVisita) = valores;

                    if (realizado)
                    {
                        ConfigurarBotoesQuandoItemRealizado();
                    }
                    else if (tipo == TiposDeEventoEnum.Visita)
                    {
                        ConfigurarBotoesQuandoEventoTipoVisita(situacaoDaVisita);
                    }
                    else
                    {
                        ConfigurarBotoesQuandoEventoNormal();
                    }
                });
        }

        private void ConfigurarBotoesQuandoItemRealizado()
        {
            BotaoPrimario.Desativar();
            BotaoSecundario.Desativar();
        }

        /// <summary>
        /// Without check-in access, a visit behaves like any other event. With access,
        /// VisitaProgramada gives a single-line check-in label plus "Apenas marcar como realizado",
        /// and VisitaIniciada gives a check-out label plus "Continuar atendimento". Any other or
        /// null situation yields an empty label and falls back to the normal layout.
        /// </summary>
        private void ConfigurarBotoesQuandoEventoTipoVisita(SituacaoDaVisita? situacaoDaVisita)
        {
            if (!PossuiAcessoCheckIn)
            {
                ConfigurarBotoesQuandoEventoNormal();
                return;
            }

            var textoPrimario = situacaoDaVisita switch
            {
                Clientes.Atendimentos.SituacaoDaVisita.VisitaProgramada =>
                    CheckInCheckOutViewModel.ObterTextoDeFazerCheckIn()
                    .EmLinhaUnica(),
                Clientes.Atendimentos.SituacaoDaVisita.VisitaIniciada =>
                    CheckInCheckOutViewModel.ObterTextoDeFazerCheckOut()
                    .EmLinhaUnica(),
                _ => string.Empty
            };

            if (string.IsNullOrWhiteSpace(textoPrimario))
            {
                ConfigurarBotoesQuandoEventoNormal();
                return;
            }

            // Check-in and check-out both run RealizarEventoAsync; which flow follows is decided
            // there, not by the label.
            BotaoPrimario.Ativar(textoPrimario, RealizarEventoAsync);

            if (situacaoDaVisita == Clientes.Atendimentos.SituacaoDaVisita.VisitaProgramada)
            {
                BotaoSecundario.Ativar("Apenas marcar como realizado", ApenasMarcarComoRealizadoAsync);
                return;
            }

            BotaoSecundario.Ativar("Continuar atendimento", ContinuarAtendimentoAsync);
        }

        private void ConfigurarBotoesQuandoEventoNormal()
        {
            BotaoPrimario.Ativar("Marcar como realizado", RealizarEventoAsync);
            BotaoSecundario.Desativar();
        }

        /// <summary>
        /// Order matters here. The placeholder keeps bound fields empty while loading, and
        /// RealizarEvento must be ready before any completion. The access flag has to be cached
        /// before LoadDataAsync, because the button logic reads it when the loaded state is
        /// applied. Inicializado is set only at the end, so earlier reload requests are ignored.
        /// </summary>
        private async Task InitAsync()
        {
            AtualizarEstadoParaPlaceholder();

            await RealizarEvento.Initialization;

            PossuiAcessoCheckIn = await AppTask.Run<bool>(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);

            await LoadDataAsync();

            Inicializado = true;
        }

        private async Task LoadDataAsync()
        {
            // An unknown model yields the placeholder (Id 0, Evento) without calling the
            // controller.
            var viewState = ArgumentosDaNavegacao.Model switch
            {
                DetalheAgendaModelEnum.Evento => await DetalheAgendaController.ObterDetalheDoEventoAsync(ArgumentosDaNavegacao.ModelId),
                DetalheAgendaModelEnum.Atendimento => await DetalheAgendaController.ObterDetalheDoAtendimentoAsync(ArgumentosDaNavegacao.ModelId),
                _ => DetalheAgendaViewState.CreatePlaceholder()
            };

            // Uses the Model and Id of the loaded view state rather than the navigation arguments,
            // and fetches the completed-item state before AtualizarViewState runs.
            if (viewState.Model == DetalheAgendaModelEnum.Atendimento)
            {
                ItemRealizadoViewState = await ListagemAgendaController.ObterItemRealizadoAsync(viewState.Id);
            }

            AtualizarViewState(viewState);
        }

        public async Task ReloadDataAsync()
        {
            // Skips loading until InitAsync has finished, so notifications that arrive during the
            // first load do not start a second load.
            if (!Inicializado)
            {
                return;
            }

            await LoadDataAsync();
        }

        /// <summary>
        /// The flow depends on type and client. A visit asks the service again for check-in access,
        /// without using the cached flag, and uses the dialog when access is granted, otherwise
        /// result editing. A non-visit without a client (ClienteId 0) uses the dialog, and a
        /// non-visit with a client goes to result editing.
        /// </summary>
        private async Task RealizarEventoAsync()
        {
            await Initialization;

            if (DialogView is null)
            {
                return;
            }

            if (Tipo.Tipo == TiposDeEventoEnum.Visita)
            {
                if (await AppTask.Run<bool>(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut))
                {
                    await RealizarEventoComFluxoDeDialogDeConfirmacao();
                }
                else
                {
                    await RealizarEventoComFluxoDeResultadoAtendimento();
                }
            }
            else if (ClienteId == 0)
            {
                await RealizarEventoComFluxoDeDialogDeConfirmacao();
            }
            else
            {
                await RealizarEventoComFluxoDeResultadoAtendimento();
            }
        }

        private async Task RealizarEventoComFluxoDeDialogDeConfirmacao()
        {
            // Completion goes through the dialog first; the follow-up reload and navigation run
            // only after it returns.
            await RealizarEvento.RealizarComConfirmacaoAsync(Id, DialogView);
            await ExecutarLogicaPosteriorARealizarUmEvento();
        }

        /// <summary>
        /// Opens result editing in the mode that confirms completion and records the result
        /// together; reloading is left to the Notificar and AoFinalizarEdicaoAsync hooks.
        /// </summary>
        private async Task RealizarEventoComFluxoDeResultadoAtendimento()
            => await NavegarParaEdicaoResultadoAtendimento.NavegarAsync(
                EdicaoResultadoAtendimentoParametros.MakeConfirmarRealizarEventoERegistrarResultadoAtendimento(Id));

        /// <summary>
        /// Same navigation as the result-editing flow, without its type or client checks.
        /// </summary>
        private async Task ApenasMarcarComoRealizadoAsync()
        {
            await Initialization;
            if (DialogView is null)
            {
                return;
            }

            await NavegarParaEdicaoResultadoAtendimento.NavegarAsync(
                EdicaoResultadoAtendimentoParametros.MakeConfirmarRealizarEventoERegistrarResultadoAtendimento(Id));
        }

        /// <summary>
        /// Does not check DialogView; it only needs ClienteId, which is loaded once Initialization
        /// completes.
        /// </summary>
        private async Task ContinuarAtendimentoAsync()
        {
            await Initialization;

            await NavegarParaDetalheCliente.NavegarAsync(ClienteId);
        }

        /// <summary>
        /// Publishes the Id, reloads, and only then checks Model and SituacaoDaVisita, so both
        /// navigation decisions use the state after completion. For example, a visit that reloads
        /// as VisitaIniciada opens the client detail, and an attendance opens result registration
        /// after a two-second wait.
        /// </summary>
        private async Task ExecutarLogicaPosteriorARealizarUmEvento()
        {
            _itemRealizado.OnNext(Id);

            await ReloadDataAsync();

            await NavegarParaEdicaoResultadoAtendimentoSeModelEhAtendimento();
            await NavegarParaDetalheClienteSeVisitaIniciada();
        }

        private async Task NavegarParaEdicaoResultadoAtendimentoSeModelEhAtendimento()
        {
            // Only attendances go on to result registration; events stop here.
            if (Model != DetalheAgendaModelEnum.Atendimento)
            {
                return;
            }

            await Task.Delay(TimeSpan.FromSeconds(2));
            await NavegarParaEdicaoResultadoAtendimento.NavegarAsync(
                EdicaoResultadoAtendimentoParametros.MakeRegistrarResultadoAtendimento(Id));
        }

        private async Task NavegarParaDetalheClienteSeVisitaIniciada()
        {
            // Uses the access flag cached during InitAsync.
            if (PossuiAcessoCheckIn is false)
            {
                return;
            }

            if (SituacaoDaVisita == Clientes.Atendimentos.SituacaoDaVisita.VisitaIniciada)
            {
                await NavegarParaDetalheCliente.NavegarAsync(ClienteId);
            }
        }

        /// <summary>
        /// Synchronous entry points for callers that cannot await; like their async forms, they
        /// only reload the data.
        /// </summary>
        public void NotificarQueResultadoAtendimentoFoiRegistrado()
            => NotificarQueResultadoAtendimentoFoiRegistradoAsync().TentarExecutar();

        public async Task NotificarQueResultadoAtendimentoFoiRegistradoAsync()
            => await ReloadDataAsync();

        public void NotificarRetornoDoDetalheCliente() => NotificarRetornoDoDetalheClienteAsync().TentarExecutar();

        public async Task NotificarRetornoDoDetalheClienteAsync() => await ReloadDataAsync();

        /// <summary>
        /// The caller supplies both navigators, and only the one matching Model is used.
        /// </summary>
        public async Task EditarAsync(NavegacaoService<EdicaoEventoParametros> navegarParaEdicaoEvento,
            NavegacaoService<EdicaoAtendimentoParametros> navegarParaEdicaoAtendimento)
        {
            switch (Model)
            {
                case DetalheAgendaModelEnum.Evento:
                    await navegarParaEdicaoEvento.NavegarAsync(EdicaoEventoParametros.MakeEdicao(Id));
                    return;

                case DetalheAgendaModelEnum.Atendimento:
                    await navegarParaEdicaoAtendimento.NavegarAsync(EdicaoAtendimentoParametros.MakeEdicao(Id));
                    return;

                default:
                    // Any other Model only logs the exception; nothing is thrown, and the method
                    // completes without navigating.
                    new ArgumentOutOfRangeException(nameof(Model), "Model precisa ser Evento ou Atendimento para ser editado")
                        .LogarErro();
                    return;
            }
        }

        /// <summary>
        /// Reloads after returning from editing; this is ignored until initialization has finished.
        /// </summary>
        public async Task AoFinalizarEdicaoAsync() => await ReloadDataAsync();
    }
}
