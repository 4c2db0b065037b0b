/*
 * Holds the display state of one scheduled agenda item and derives several boolean flags from it
 * for the view. AtualizarViewState copies a view state into the summary and action sub-view models
 * and into its own properties, and a null view state switches everything to placeholder mode.
 * InitBindings, called from the constructor, keeps the address, phone, check-in and
 * overdue-counter flags in sync with those properties. A static helper builds the Portuguese
 * overdue label from an event time.
 */
using System;
using System.Reactive.Linq;
using ReactiveUI;
using System.Reactive.Subjects;
using Core.Clientes.Atendimentos;
using Core.Clientes.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI.Navegacao;

namespace Core.Agenda.UI
{
    public class ItemProgramadoAgendaViewModel : ReactiveObject 
    {
        #region Variáveis Privadas

        bool _checkInEmAberto;
        int? _idDoAtendimento;
        SituacaoDaVisita? _situacaoDaVisita;
        bool _enderecoEstaPreenchido;
        bool _telefoneEstaPreenchido;
        bool _visibilidadeDoContadorDeDiasAtrasados;
        bool _editavel;
        /// <summary>
        /// Exposed below only as IObservable, so outside code can subscribe but cannot push ids.
        /// </summary>
        readonly Subject<int> _itemAtualizadoPorId = new Subject<int>();

        #endregion
        #region Propriedades Publicas

        public IObservable<int> ItemAtualizadoPorId => _itemAtualizadoPorId;

        public ItemSumarioAgendaViewModel Sumario { get; }

        public AcaoDoItemProgramadoViewModel Acao { get; }
        
        public bool EnderecoEstaPreenchido
        {
            get => _enderecoEstaPreenchido;
            private set => this.RaiseAndSetIfChanged(ref _enderecoEstaPreenchido, value);
        }

        public bool TelefoneEstaPreenchido
        {
            get => _telefoneEstaPreenchido;
            private set => this.RaiseAndSetIfChanged(ref _telefoneEstaPreenchido, value);
        }

        public bool CheckInEmAberto
        {
            get => _checkInEmAberto;
            private set => this.RaiseAndSetIfChanged(ref _checkInEmAberto, value);
        }
        public int? IdDoAtendimento
        {
            get => _idDoAtendimento;
            private set => this.RaiseAndSetIfChanged(ref _idDoAtendimento, value);
        }

        public SituacaoDaVisita? SituacaoDaVisita
        {
            get => _situacaoDaVisita;
            private set => this.RaiseAndSetIfChanged(ref _situacaoDaVisita, value);
        }

        public bool VisibilidadeDoContadorDeDiasAtrasados
        {
            get => _visibilidadeDoContadorDeDiasAtrasados;
            private set => this.RaiseAndSetIfChanged(ref _visibilidadeDoContadorDeDiasAtrasados, value);
        }

        public bool Editavel
        {
            get => _editavel;
            private set => this.RaiseAndSetIfChanged(ref _editavel, value);
        }

        public ItemProgramadoAgendaViewState ViewState { get; set; }

        #endregion
        
        #region Métodos públicos

        public ItemProgramadoAgendaViewModel()
        {
            Sumario = new ItemSumarioAgendaViewModel();
            Acao = new AcaoDoItemProgramadoViewModel();
            InitBindings();
        }

        public static string ObterLabelDoTempoQueOEventoEstaAtrasado(DateTime dataDoEvento)
        {
            // A future or current event gets an empty label.
            if (DateTime.Now <= dataDoEvento)
                return "";

            var diferenca = DateTime.Now - dataDoEvento;
            var diasDeAtraso = diferenca.Days;
            // When the delay is less than a day, whole hours are used. For example, 30 minutes
            // late gives Hours 0, which is "Ocorre agora", and 3 hours late gives "Atrasado há 3
            // horas".
            if (diasDeAtraso <= 0)
            {
                var horasDeAtraso = diferenca.Hours;
                return horasDeAtraso switch
                {
                    0 => "Ocorre agora",
                    1 => "Atrasado há uma hora",
                    _ => $"Atrasado há {horasDeAtraso} horas"
                };
            }

            // Fractions of days are truncated. For example, 1 day and 20 hours late gives
            // "Atrasado há um dia".
            return diasDeAtraso == 1 ? "Atrasado há um dia" : $"Atrasado há {diasDeAtraso} dias";
        }

        public void AtualizarViewState(ItemProgramadoAgendaViewState viewState)
        {
            // A null view state shows the placeholder, which keeps the previous ViewState and
            // Editavel values.
            if (viewState == null)
            {
                AtualizarEstadoParaPlaceholder();
                return;
            }

            ViewState = viewState;
            
            Sumario.AtualizarViewState(viewState.Sumario);
            // Acao receives the whole view state, not only a part of it.
            Acao.AtualizarViewState(viewState);
            IdDoAtendimento = viewState.IdDoAtendimento;
            SituacaoDaVisita = viewState.SituacaoDaVisita;
            Editavel = viewState.Editavel;
        }

        public void AtualizarEstadoParaPlaceholder()
        {
            Sumario.AtualizarEstadoParaPlaceholder();
            Acao.AtualizarEstadoParaPlaceholder();
            IdDoAtendimento = null;
            SituacaoDaVisita = null;
        }

        #endregion
        #region Métodos privados

        void InitBindings()
        {
            this.WhenAnyValue(vm => vm.Sumario.Endereco)
                .Select(value => !String.IsNullOrWhiteSpace(value))
                .BindTo(this, vm => vm.EnderecoEstaPreenchido);

            this.WhenAnyValue(vm => vm.Sumario.Telefone)
                .Select(value => !string.IsNullOrWhiteSpace(value))
                .BindTo(this, vm => vm.TelefoneEstaPreenchido);


            // Recomputed whenever the attendance id or the summary's type changes.
            this.WhenAnyValue(vm => vm.IdDoAtendimento, vm => vm.Sumario.Tipo)
                .Subscribe(tupla =>
                {
                    CheckInEmAberto = ObterVisibilidadeDoIconeDeCheckIn(IdDoAtendimento, Sumario.Tipo);
                });
            BindAtrasadoContadorVisibilidade();
        }

        public static bool ObterVisibilidadeDoIconeDeCheckIn(int? idDoAtendimento, TiposDeEventoEnum tipo)
        {
            // True only for a Visita that already has an attendance id. For example, a Visita with
            // id 5 gives true, and a Visita without an id gives false.
            return idDoAtendimento != null && tipo == TiposDeEventoEnum.Visita;
        }

        void BindAtrasadoContadorVisibilidade()
        {
            // The overdue counter is shown only when the summary is a header and its time is
            // overdue according to AgendaService.
            Sumario.WhenAnyValue(vm => vm.Horario, vm => vm.EhHeader)
                .Select(tupla => AgendaService.EhEventoAtrasado(tupla.Item1) && tupla.Item2)
                .BindTo(this, vm => vm.VisibilidadeDoContadorDeDiasAtrasados);
        }

        #endregion
    }
}
