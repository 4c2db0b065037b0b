/*
 * Reactive view model for the summary header of an agenda entry. AtualizarViewState copies a
 * snapshot's fields into properties that raise change notifications, and a null snapshot resets
 * them to placeholder values. Titulo and RoteiroEstaPreenchido are never set directly: bindings
 * created in the constructor derive them whenever the client name, route name, event type or
 * display context changes. ContextoDeExibicao is the only property with a public setter and
 * neither update path touches it, so its owner sets it and it survives every snapshot.
 */
using Core.Infraestrutura;
using ReactiveUI;
using System;
using System.Reactive.Linq;

namespace Core.Agenda.UI
{
    public class ItemSumarioAgendaViewModel : ReactiveObject
    {
        private int _id;
        private int? _idDoCliente;
        private string _titulo;
        private string _nomeDoCliente;
        private string _nomeDoRoteiro;
        private bool _roteiroEstaPreenchido;
        /// <summary>
        /// Starts at Outros, the same type the placeholder uses, so a new instance and a reset one
        /// derive the same title.
        /// </summary>
        private TiposDeEventoEnum _tipo = TiposDeEventoEnum.Outros;
        private DateTime _horario;
        private string _nomeDoResponsavel;
        private string _telefone;
        private string _endereco;
        private bool _ehHeader;
        private ContextoDeExibicaoDaAgenda _contextoDeExibicao;

        public ItemSumarioAgendaViewModel()
        {
            this.InitBindings();
        }

        public int Id
        {
            get => _id;
            private set
                => this.RaiseAndSetIfChanged(ref _id, value);
        }

        public int? IdDoCliente
        {
            get => _idDoCliente;
            private set
                => this.RaiseAndSetIfChanged(ref _idDoCliente, value);
        }

        public TiposDeEventoEnum Tipo
        {
            get => _tipo;
            private set
                => this.RaiseAndSetIfChanged(ref _tipo, value);
        }
        public string Titulo
        {
            get => _titulo;
            private set => this.RaiseAndSetIfChanged(ref _titulo, value);
        }

        public string NomeDoCliente
        {
            get => _nomeDoCliente;
            private set => this.RaiseAndSetIfChanged(ref _nomeDoCliente, value);
        }

        public string NomeDoRoteiro
        {
            get => _nomeDoRoteiro;
            private set => this.RaiseAndSetIfChanged(ref _nomeDoRoteiro, value);
        }

        public bool RoteiroEstaPreenchido
        {
            get => _roteiroEstaPreenchido;
            private set => this.RaiseAndSetIfChanged(ref _roteiroEstaPreenchido, value);
        }

        public DateTime Horario
        {
            get => _horario;
            private set => this.RaiseAndSetIfChanged(ref _horario, value);
        }

        public string NomeDoResponsavel
        {
            get => _nomeDoResponsavel;
            private set => this.RaiseAndSetIfChanged(ref _nomeDoResponsavel, value);
        }

        public string Telefone
        {
            get => _telefone;
            private set => this.RaiseAndSetIfChanged(ref _telefone, value);
        }

        public string Endereco
        {
            get => _endereco;
            private set => this.RaiseAndSetIfChanged(ref _endereco, value);
        }

        public bool EhHeader
        {
            get => _ehHeader;
            private set => this.RaiseAndSetIfChanged(ref _ehHeader, value);
        }

        /// <summary>
        /// Changing the context re-runs the title binding; DetalheCliente switches the title from
        /// the client name to the event type's name.
        /// </summary>
        public ContextoDeExibicaoDaAgenda ContextoDeExibicao
        {
            get => _contextoDeExibicao;
            set => this.RaiseAndSetIfChanged(ref _contextoDeExibicao, value);
        }

        /// <summary>
        /// Each setter raises a change notification only when the value differs, so reapplying an
        /// equal snapshot triggers no UI updates. Titulo is refreshed indirectly through the client
        /// name and the type.
        /// </summary>
        public void AtualizarViewState(ItemSumarioAgendaViewState viewState)
        {
            if (viewState is null)
            {
                this.AtualizarEstadoParaPlaceholder();
                return;
            }

            this.Id = viewState.Id;
            this.IdDoCliente = viewState.IdDoCliente;
            this.Tipo = viewState.Tipo;
            this.NomeDoCliente = viewState.NomeDoCliente;
            this.NomeDoRoteiro = viewState.NomeDoRoteiro;
            this.Horario = viewState.Horario;
            this.NomeDoResponsavel = viewState.NomeDoResponsavel;
            this.Telefone = viewState.Telefone;
            this.Endereco = viewState.Endereco;
            this.EhHeader = viewState.EhHeader;
        }

        /// <summary>
        /// Strings reset to empty rather than null, so RoteiroEstaPreenchido turns false and,
        /// outside DetalheCliente, the title becomes empty; Horario returns to DateTime's default
        /// value.
        /// </summary>
        public void AtualizarEstadoParaPlaceholder()
        {
            this.Id = 0;
            this.IdDoCliente = null;
            this.Tipo = TiposDeEventoEnum.Outros;
            this.NomeDoCliente = String.Empty;
            this.NomeDoRoteiro = String.Empty;
            this.Horario = default;
            this.NomeDoResponsavel = String.Empty;
            this.Telefone = String.Empty;
            this.Endereco = String.Empty;
            this.EhHeader = false;
        }

        /// <summary>
        /// Shared formatting helpers; the hour text gets the "às " prefix and is reused by
        /// ItemSumarioAgendaViewState.HorarioEResponsavel.
        /// </summary>
        public static string ConverterDataParaDataPorExtenso(DateTime horario)
            => DateTimeExtensions.DataPorExtenso(horario);

        public static string ConverterDataParaHoraPorExtenso(DateTime horario)
            => DateTimeExtensions.HorarioPorExtenso(horario, prefixo: "às ");

        private void InitBindings()
        {
            this.InitBindingDoRoteiroEstaPreenchido();
            this.InitBindingDoTitulo();
        }

        private void InitBindingDoRoteiroEstaPreenchido()
        {
            // A null, empty or whitespace-only route name gives false; for example, "Rota Zona
            // Sul" gives true.
            this.WhenAnyValue(vm => vm.NomeDoRoteiro)
                .Select(value => !String.IsNullOrWhiteSpace(value))
                .BindTo(this, vm => vm.RoteiroEstaPreenchido);
        }

        private void InitBindingDoTitulo()
        {
            // A change in any of the three inputs recomputes the title, and WhenAnyValue also
            // emits the starting values, so Titulo is set as soon as the constructor runs.
            // Example: with context DetalheCliente the title is Tipo.ObterNome() whatever the
            // client name is; in any other context it is NomeDoCliente.
            this.WhenAnyValue(
                vm => vm.ContextoDeExibicao,
                vm => vm.NomeDoCliente,
                vm => vm.Tipo)
                .Select(props =>
                {
                    // This first Select only repacks the three values into a value tuple before
                    // the choice in the next Select.
                    return (props.Item1, props.Item2, props.Item3);
                })
                .Select(props =>
                    props.Item1 == ContextoDeExibicaoDaAgenda.DetalheCliente
                    ? props.Item3.ObterNome()
                    : props.Item2)
                .BindTo(this, vm => vm.Titulo);
        }
    }
}
