/*
 * Drives a screen that records the result of an attendance, cancels an order or marks an event as
 * done, depending on flags taken from the navigation parameters. The constructor fixes those
 * flags, starts loading the state through EdicaoResultadoAtendimentoController.ObterAsync and
 * subscribes to the flags to choose the button text, the title and the confirmation message.
 * AtualizarViewState copies a loaded state into the fields and the Resultado select, and
 * ObterViewState rebuilds a state from them for saving. Preservar and Restaurar write and read
 * fields through SerializationInfo under fixed keys. The Salvar command may first create a routed
 * event, then saves through the controller and sets Voltar only when that succeeds.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Roteirizacao.UseCases;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Core.Agenda.UI
{
    public sealed class EdicaoResultadoAtendimentoViewModel : ReactiveObject, IAsyncInitialization
    {
        /// <summary>
        /// The keys are the names of the constants themselves; Preservar writes all four, while
        /// ChavesDeRestauracao returns only the first two.
        /// </summary>
        const string ChaveDoDetalhes = nameof(ChaveDoDetalhes);
        const string ChaveDoResultado = nameof(ChaveDoResultado);
        const string ChaveDoPedidoId = nameof(ChaveDoPedidoId);
        const string ChaveDoEventoID = nameof(ChaveDoEventoID);
        string _salvarTexto;
        bool _voltar;
        bool _ehFluxoDeRegistrarMotivoDoCancelamento;
        bool _ehFluxoDeRealizarEvento;
        string _mensagemDeConfirmacao = string.Empty;
        string _detalhes = string.Empty;

        public BarraDeTituloViewModel BarraDeTitulo { get; } = new BarraDeTituloViewModel();

        public CampoDetalheViewModel Cliente { get; } = new CampoDetalheViewModel("Cliente", "")
        {
            IconeVisivel = false
        };

        public SelectViewModel Resultado { get; } = new SelectViewModel("Resultado do Atendimento", true);

        public EdicaoResultadoAtendimentoViewModel(EdicaoResultadoAtendimentoParametros argumentosDaNavegacao)
        {
            ArgumentosDaNavegacao = argumentosDaNavegacao;
            EhFluxoDeRegistrarMotivoDoCancelamento = argumentosDaNavegacao.EhFluxoDeRegistrarMotivoDoCancelamento;
            // && binds tighter than ||, so this is true when an event id is given with no
            // attendance id, or whenever ItemProgramado is set. For example, EventoId 7 with
            // AtendimentoId 0 gives true, and EventoId 7 with AtendimentoId 3 and no
            // ItemProgramado gives false.
            EhFluxoDeRealizarEvento = ArgumentosDaNavegacao.EventoId != 0 && ArgumentosDaNavegacao.AtendimentoId == 0 || ArgumentosDaNavegacao.ItemProgramado != null;
            Salvar = ReactiveCommand.CreateFromTask(NotificarAoSalvarAsync);
            // The load is started but not awaited here; Initialization keeps the task so that
            // callers can await it through IAsyncInitialization.
            Initialization = InitAsync();
            // WhenAnyValue emits the current values when it is subscribed, so the title and the
            // texts are already set when the constructor returns.
            InitBindings();
        }

        public EdicaoResultadoAtendimentoParametros ArgumentosDaNavegacao { get; }

        public Task Initialization { get; }

        /// <summary>
        /// NÃO USE ESTA PROPRIEDADE PARA PREENCHER A VIEW
        /// </summary>
        public int AtendimentoId { get; set; }

        /// <summary>
        /// NÃO USE ESTA PROPRIEDADE PARA PREENCHER A VIEW
        /// </summary>
        public int PedidoId { get; set; }

        /// <summary>
        /// NÃO USE ESTA PROPRIEDADE PARA PREENCHER A VIEW
        /// </summary>
        public int EventoId { get; set; }

        public string SalvarTexto
        {
            get => _salvarTexto;
            set => this.RaiseAndSetIfChanged(ref _salvarTexto, value);
        }

        public string MensagemDeConfirmacao
        {
            get => _mensagemDeConfirmacao;
            set => this.RaiseAndSetIfChanged(ref _mensagemDeConfirmacao, value);
        }

        public string Detalhes
        {
            get => _detalhes;
            set => this.RaiseAndSetIfChanged(ref _detalhes, value);
        }

        public bool Voltar
        {
            get => _voltar;
            // The setter is private; NotificarAoSalvarAsync is the only place that sets it, and it
            // sets it only to true, after a successful save.
            private set => this.RaiseAndSetIfChanged(ref _voltar, value);
        }

        public bool EhFluxoDeRegistrarMotivoDoCancelamento
        {
            get => _ehFluxoDeRegistrarMotivoDoCancelamento;
            private set => this.RaiseAndSetIfChanged(ref _ehFluxoDeRegistrarMotivoDoCancelamento, value);
        }

        public bool EhFluxoDeRealizarEvento
        {
            get => _ehFluxoDeRealizarEvento;
            private set => this.RaiseAndSetIfChanged(ref _ehFluxoDeRealizarEvento, value);
        }

        public ReactiveCommand<Unit, Unit> Salvar { get; }

        void InitBindings()
        {
            BindPropriedadesDependentesDoFluxo();
        }

        void BindPropriedadesDependentesDoFluxo()
        {
            // The cancellation flow wins when both flags are true. When neither is true, the
            // default save texts are used and the confirmation message is empty.
            this.WhenAnyValue(vm => vm.EhFluxoDeRegistrarMotivoDoCancelamento, vm => vm.EhFluxoDeRealizarEvento).Subscribe(par =>
            {
                (bool ehFluxoDeRegistrarMotivoDoCancelamento, bool ehFluxoDeRealizarEvento) = par;
                if (ehFluxoDeRegistrarMotivoDoCancelamento)
                {
                    SalvarTexto = "Cancelar";
                    BarraDeTitulo.Titulo = "Cancelar pedido";
                    MensagemDeConfirmacao = "Tem certeza que deseja cancelar esse pedido?";
                }
                else if(ehFluxoDeRealizarEvento)
                {
                    SalvarTexto = "Realizar";
                    BarraDeTitulo.Titulo = "Realizar evento";
                    MensagemDeConfirmacao = "Deseja marcar esse evento como realizado?";
                }
                else
                {
                    SalvarTexto = "Salvar";
                    BarraDeTitulo.Titulo = "Resultado do Atendimento";
                    MensagemDeConfirmacao = string.Empty;
                }
            });
        }

        public void AtualizarViewState(EdicaoResultadoAtendimentoViewState viewState)
        {
            // A null state is replaced by the placeholder, which is not null, so the recursive
            // call through AtualizarEstadoParaPlaceholder ends after one step.
            if (viewState == null)
            {
                AtualizarEstadoParaPlaceholder();
                return;
            }

            // The ids are only stored so that ObterViewState and Preservar can carry them on.
            AtendimentoId = viewState.AtendimentoId;
            PedidoId = viewState.PedidoId;
            EventoId = viewState.EventoId;
            Cliente.Valor = viewState.Cliente;
            Detalhes = viewState.Detalhes;
            AtualizarViewStateDoResultado(viewState);
        }

        void AtualizarViewStateDoResultado(EdicaoResultadoAtendimentoViewState viewState)
        {
            // The list is rebuilt from scratch each time: it is cleared, the empty option goes
            // first, then the results follow in their given order.
            Resultado.EsvaziarItens();
            Resultado.AdicionarItem(Resultado.MakeOpcaoVazia());
            // Select with the (item, index) overload passes the zero-based position in Resultados
            // as ordem, so the first loaded result gets 0 and the empty option is not counted.
            Resultado.AdicionarItens(viewState.Resultados.Select(ConverterParaSelectItemViewModel));
            // A missing Resultado passes a null id, and the select's own default choice applies.
            Resultado.SelecionarItemOuDefault(viewState.Resultado?.Id);
        }

        public void AtualizarEstadoParaPlaceholder()
        {
            AtualizarViewState(EdicaoResultadoAtendimentoViewState.CreatePlaceholder());
        }

        public EdicaoResultadoAtendimentoViewState ObterViewState()
        {
            // The chosen result is included only when the select is filled; otherwise it is null.
            var resultado = Resultado.Preenchido ? ConverterParaResultadoAtendimentoViewState(Resultado.Selecionado) : null;
            // The list of options is taken from every item of the select, in order, so a round
            // trip keeps the options that AtualizarViewStateDoResultado loaded.
            var resultados = Resultado.Itens.Select(ConverterParaResultadoAtendimentoViewState).ToList();
            // The arguments are positional in the order of the constructor: attendance id, client,
            // result, details, results, order id, event id.
            return new EdicaoResultadoAtendimentoViewState(AtendimentoId, Cliente.Valor, resultado, Detalhes, resultados, PedidoId, EventoId);
        }

        static SelectItemViewModel ConverterParaSelectItemViewModel(ResultadoAtendimentoViewState item, int ordem)
        {
            return new SelectItemViewModel(item.Id, item.Nome, ordem, false);
        }

        static ResultadoAtendimentoViewState ConverterParaResultadoAtendimentoViewState(SelectItemViewModel selectItem)
        {
            return new ResultadoAtendimentoViewState(selectItem.Id, selectItem.Texto);
        }

        async Task InitAsync()
        {
            var viewState = await EdicaoResultadoAtendimentoController.ObterAsync(ArgumentosDaNavegacao);
            AtualizarViewState(viewState);
        }

        public IEnumerable<string> ChavesDeRestauracao()
        {
            return new[] { ChaveDoDetalhes, ChaveDoResultado };
        }

        public void Preservar(SerializationInfo info)
        {
            info.AddValue(ChaveDoDetalhes, Detalhes);
            // The selected item's id is what Restaurar later passes back to
            // SelecionarItemOuDefault.
            info.AddValue(ChaveDoResultado, Resultado.Selecionado.Id);
            info.AddValue(ChaveDoPedidoId, PedidoId);
            info.AddValue(ChaveDoEventoID, EventoId);
        }

        public void Restaurar(SerializationInfo info)
        {
            // Only the entries actually present in info are visited, so missing keys leave their
            // fields unchanged, and unknown names fall through the switch.
            foreach (var restore in info)
            {
                switch (restore.Name)
                {
                    case ChaveDoDetalhes:
                        Detalhes = info.GetString(ChaveDoDetalhes);
                        break;
                    case ChaveDoResultado:
                        Resultado.SelecionarItemOuDefault(info.GetInt32(ChaveDoResultado));
                        break;
                    case ChaveDoPedidoId:
                        PedidoId = info.GetInt32(ChaveDoPedidoId);
                        break;
                    case ChaveDoEventoID:
                        EventoId = info.GetInt32(ChaveDoEventoID);
                        break;
                }
            }
        }

        /// <summary>
        /// A parte de salvar esse "evento" precisa ser execultado primeiro
        /// porque no zoom eu tenho que passar o evento_id mesmo sabendo que o evento ainda não foi salvo
        /// </summary>
        public async Task NotificarAoSalvarAsync()
        {
            // The event is created before ObterViewState runs so that the new id written to
            // EventoId goes into the saved state.
            if (ArgumentosDaNavegacao.ItemProgramado != null)
            {
                // This call is outside the try, so a failure here goes to the command instead of
                // to the logging below.
                var sumarioDoEventoRoteirizado = await CriarEventoDoRoteiroUseCase.CriarEventoNoBancoSeForEventoComputadoDeRoteirizacaoAsync(ArgumentosDaNavegacao.ItemProgramado);
                EventoId = sumarioDoEventoRoteirizado.Sumario.Id;
            }

            var viewState = ObterViewState();
            try
            {
                await EdicaoResultadoAtendimentoController.SalvarAsync(viewState, EhFluxoDeRegistrarMotivoDoCancelamento);
                // Set only on success, signalling the view to navigate back.
                Voltar = true;
            }
            catch (Exception e)
            {
                // Voltar stays false on this path. The log records the order id, the attendance id
                // and the flow flag taken from the state that failed.
                DevLogGateway.LogarErro(
                    new Core.Infraestrutura.Exceptions.FalhaInesperadaException("Não foi possível obter um atendimento para registrar o resultado do atendimento.",
                    e),
                    new Dictionary<string, string>
                    {
                        { nameof(PedidoId), viewState.PedidoId.ToString() },
                        { nameof(AtendimentoId), viewState.AtendimentoId.ToString() },
                        { nameof(EhFluxoDeRegistrarMotivoDoCancelamento), EhFluxoDeRegistrarMotivoDoCancelamento.ToString() }
                    });
                // The screen stays open and tells the user the change was not saved.
                MensagemDeConfirmacao = "Não foi possível salvar. Tente novamente.";
            }
        }
    }
}
