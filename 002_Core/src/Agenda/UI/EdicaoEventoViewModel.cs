/*
 * Drives the screen for creating or editing an agenda event: its field view models are filled from
 * an EdicaoEventoViewState and read back into one on save. The constructor starts InitAsync at
 * once. InitAsync applies a placeholder state and then the state loaded through
 * EdicaoEventoController, either for a new event (EventoId 0) or for an existing one. Choosing a
 * client runs through SelecionarClienteCommand, which also refreshes the list of selectable
 * responsible users for that client. Preservar and Restaurar save and reapply field values by key,
 * and restoring waits for Initialization so that loaded data does not overwrite restored values.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Core.Agenda.UI.EdicaoEvento;
using Core.Clientes.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.UI.Navegacao;
using ReactiveUI;
using System.Reactive;
using System.Runtime.Serialization;


namespace Core.Agenda.UI
{
    public sealed class EdicaoEventoViewModel : ReactiveObject, IAsyncInitialization
    {
        private int _id;
        private bool _voltar;
        private bool _editavel;

        public BarraDeTituloViewModel BarraDeTitulo { get; } = new BarraDeTituloViewModel();
        public CampoEdicaoDataViewModel Data { get; } = new CampoEdicaoDataViewModel("Data", DateTime.Today);
        public CampoEdicaoHoraViewModel Hora { get; } = new CampoEdicaoHoraViewModel("Hora", null);
        public SelectViewModel MeioDeContato { get; } = new SelectViewModel("Meio de contato", true);
        public CampoEdicaoTextoViewModel Detalhes { get; } = new CampoEdicaoTextoViewModel("Detalhes", string.Empty);
        public SelectViewModel Responsavel { get; } = new SelectViewModel("Usuário responsável", true);

        public EdicaoEventoViewModel(EdicaoEventoParametros parametros, NavegacaoService<Unit> navegacaoSelecaoDeClientes)
        {
            Parametros = parametros;

            SalvarCommand = ReactiveCommand.CreateFromTask(SalvarAsync);
            ExcluirCommand = ReactiveCommand.CreateFromTask(ExcluirAsync);
            SelecionarClienteCommand = ReactiveCommand.CreateFromTask<int>(SelecionarClienteAsync);
            Cliente = new CampoEdicaoSelecaoClienteViewModel(navegacaoSelecaoDeClientes);

            // Bindings are set up before InitAsync starts, so the title already follows the Id
            // values applied by the placeholder and loaded states.
            InitBindings();
            Initialization = InitAsync();
        }

        public Task Initialization { get; }
        /// <summary>
        /// Keys that Preservar may write, plus the client field's own keys; Data and Hora are
        /// written only when they have a value.
        /// </summary>
        public IEnumerable<string> ChavesDeRestauracao =>
            new[] { nameof(Id), nameof(Data), nameof(Hora), nameof(MeioDeContato), nameof(Detalhes), nameof(Responsavel) }.Concat(Cliente.ChavesDeRestauracao);
        public EdicaoEventoParametros Parametros { get; }
        public int Id { get => _id; private set => this.RaiseAndSetIfChanged(ref _id, value); }
        public bool EhEdicao => Id != 0;
        public CampoEdicaoSelecaoClienteViewModel Cliente { get; }
        public bool Voltar { get => _voltar; private set => this.RaiseAndSetIfChanged(ref _voltar, value); }
        public bool Editavel { get => _editavel; private set => this.RaiseAndSetIfChanged(ref _editavel, value); }
        public ReactiveCommand<Unit, Unit> SalvarCommand { get; }
        public ReactiveCommand<Unit, Unit> ExcluirCommand { get; }
        public ReactiveCommand<int, Unit> SelecionarClienteCommand { get; }

        private void InitBindings()
        {
            BindBarraDeTitulo();
        }

        private void BindBarraDeTitulo()
        {
            // The title follows Id: any positive Id gives the edit title, and 0 gives the
            // new-event title.
            this.WhenAnyValue(vm => vm.Id)
                .Select(id => id > 0 ? "Editar evento" : "Novo evento")
                .BindTo(this, vm => vm.BarraDeTitulo.Titulo);
        }

        private EdicaoEventoViewState ObterViewState()
        {
            return new EdicaoEventoViewState
            (
                Id,
                new SelectItemViewState(Cliente.Id, Cliente.Nome),
                ObterViewStateDoHorario(),
                new SelectViewState(MeioDeContato.Selecionado.Id, MeioDeContato.Selecionado.Texto),
                Detalhes.Valor,
                new SelectViewState(Responsavel.Selecionado.Id, Responsavel.Selecionado.Texto),
                false
            );
        }

        /// <summary>
        /// Combines date and time: a date with Hora 14:30 gives that date at 14:30, no Hora gives
        /// the bare date at midnight, and no Data gives null.
        /// </summary>
        private DateTime? ObterViewStateDoHorario()
        {
            if (Data.Valor == null) return null;

            var data = Data.Valor.Value;

            if (Hora.Valor == null) return data;

            return data.Add(Hora.Valor.Value);
        }

        public async Task AtualizarViewStateAsync(EdicaoEventoViewState viewState)
        {
            Id = viewState.Id;
            Data.Valor = viewState.Horario.Date;
            // A time of exactly 00:00 is shown as no hour, which mirrors ObterViewStateDoHorario
            // storing a date without an hour at midnight.
            Hora.Valor = viewState.Horario.TimeOfDay.TotalMinutes == 0 ? (TimeSpan?)null : viewState.Horario.TimeOfDay;
            MeioDeContato.AtualizarViewState(viewState.Tipo);
            Detalhes.Valor = viewState.Detalhes;
            // Responsavel is updated before the client is selected because SelecionarClienteAsync
            // reloads the selectable users using Responsavel's current selection.
            Responsavel.AtualizarViewState(viewState.Responsavel);
            await SelecionarClienteCommand.Execute(viewState.Cliente.Id);
            Editavel = viewState.Editavel;
        }

        private void AtualizarEstadoParaPlaceholder()
        {
            TaskExceptions.TentarExecutar(AtualizarViewStateAsync(EdicaoEventoViewState.CreatePlaceholder()));
        }

        private async Task InitAsync()
        {
            AtualizarEstadoParaPlaceholder();
            // The placeholder is applied first so the fields hold a complete state while the
            // controller loads the real one.
            await LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            EdicaoEventoViewState viewState;

            if (Parametros.EventoId == 0)
                viewState = await EdicaoEventoController.ObterViewStateParaCadastroAsync();
            else
                viewState = await EdicaoEventoController.ObterViewStateParaEdicaoAsync(Parametros.EventoId);

            await AtualizarViewStateAsync(viewState);
        }

        public void Preservar(SerializationInfo info)
        {
            info.AddValue(nameof(Id), Id);
            Cliente.Preservar(info);
            if (Data.Valor != null) info.AddValue(nameof(Data), Data.Valor.Value);
            // Hora is stored as ticks and rebuilt with new TimeSpan in RestaurarAsync; a missing
            // Data or Hora key leaves that field as it was loaded.
            if (Hora.Valor != null) info.AddValue(nameof(Hora), Hora.Valor.Value.Ticks);
            info.AddValue(nameof(MeioDeContato), MeioDeContato.Selecionado.Id);
            info.AddValue(nameof(Detalhes), Detalhes.Valor);
            info.AddValue(nameof(Responsavel), Responsavel.Selecionado.Id);
        }

        public void Restaurar(SerializationInfo info)
        {
            TaskExceptions.TentarExecutar(RestaurarAsync(info));
        }

        public async Task RestaurarAsync(SerializationInfo info)
        {
            // Waiting for Initialization first keeps LoadDataAsync from replacing restored values
            // after they are applied.
            await Initialization;
            await Cliente.RestaurarAsync(info);
            // The client is restored and the user list refreshed before the loop, so
            // SelecionarItemOuDefault can match the saved Responsavel id.
            await AtualizarResponsaveisSelecionaveisAsync();

            // Only keys present in info are applied; other names, including the client keys
            // handled above, fall through the switch.
            foreach (SerializationEntry entry in info)
            {
                switch (entry.Name)
                {
                    case nameof(Id): Id = info.GetInt32(nameof(Id)); break;
                    case nameof(Data): Data.Valor = info.GetDateTime(nameof(Data)); break;
                    case nameof(Hora): var horaTicks = info.GetInt64(nameof(Hora)); Hora.Valor = new TimeSpan(horaTicks); break;
                    case nameof(MeioDeContato): MeioDeContato.SelecionarItemOuDefault(info.GetInt32(nameof(MeioDeContato))); break;
                    case nameof(Detalhes): Detalhes.Valor = info.GetString(nameof(Detalhes)); break;
                    case nameof(Responsavel): Responsavel.SelecionarItemOuDefault(info.GetInt32(nameof(Responsavel))); break;
                }
            }
        }

        private async Task SalvarAsync()
        {
            // The Id returned by the save replaces the current one, which turns a new event into
            // an edit and changes the title.
            Id = await EdicaoEventoController.SalvarAsync(ObterViewState());

            // Voltar is set only after the save completes; a thrown exception leaves it false.
            Voltar = true;
        }

        private async Task ExcluirAsync()
        {
            await AppTask.Run(() => AgendaService.ExcluirEvento(_id));
            Voltar = true;
        }

        private async Task SelecionarClienteAsync(int clienteId)
        {
            await Cliente.SelecionarClienteCommand.Execute(clienteId);
            // The user list depends on the selected client, so it is refreshed after each
            // selection.
            await AtualizarResponsaveisSelecionaveisAsync();
        }

        private async Task AtualizarResponsaveisSelecionaveisAsync()
        {
            var viewState = await EdicaoEventoController.ObterResponsaveisSelecionaveisAsync
            (
                Responsavel.Selecionado.Id,
                Cliente.Id
            );

            Responsavel.AtualizarViewState(viewState);
        }
    }
}
