/*
 * Holds the form for creating or editing an attendance, an immutable view state that carries its
 * values, and a flow that opens result editing and waits for the user to come back. The
 * constructor starts InitAsync, which shows a placeholder and then loads data from
 * EdicaoAtendimentoController. An AtendimentoId of 0 loads a new-record state with the parameters'
 * ClienteId; any other value loads that record for editing. Preservar writes the form values into
 * a SerializationInfo under fixed keys. Restaurar reads them back only after initialization, so
 * the loaded data cannot overwrite them. Saving sends the assembled state, stores the returned Id
 * and raises Voltar.
 */
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Core.Clientes.Atendimentos.UI
{
    public sealed class EdicaoAtendimentoViewModel : ReactiveObject, IAsyncInitialization
    {
        private int _id;
        private bool _voltar;

        /// <summary>
        /// These starting values last only until the constructor applies the placeholder state.
        /// </summary>
        public CampoEdicaoDataViewModel Data { get; } = new CampoEdicaoDataViewModel("Data", DateTime.Today);
        public CampoEdicaoHoraViewModel Hora { get; } = new CampoEdicaoHoraViewModel("Hora", DateTime.Now.TimeOfDay);

        public SelectViewModel MeioDeContato { get; } = new SelectViewModel("Meio de contato", true);
        public SelectViewModel Resultado { get; } = new SelectViewModel("Resultado do atendimento", true);
        public CampoEdicaoTextoViewModel Detalhes { get; } = new CampoEdicaoTextoViewModel("Detalhes", string.Empty);

        public EdicaoAtendimentoViewModel(EdicaoAtendimentoParametros parametros)
        {
            Parametros = parametros;

            // ReactiveCommand.CreateFromTask runs SalvarAsync each time the command executes.
            SalvarCommand = ReactiveCommand.CreateFromTask(SalvarAsync);

            // InitAsync runs synchronously up to its first pending await, so the placeholder is
            // already applied when the constructor returns.
            Initialization = InitAsync();
        }

        public Task Initialization { get; }

        /// <summary>
        /// The same keys that Preservar writes and RestaurarAsync recognizes.
        /// </summary>
        public IEnumerable<string> ChavesDeRestauracao => new[]
        {
            nameof(Id),
            nameof(ClienteId),
            nameof(Data),
            nameof(Hora),
            nameof(MeioDeContato),
            nameof(Resultado),
            nameof(Detalhes)
        };

        public EdicaoAtendimentoParametros Parametros { get; }

        public int Id
        {
            get => _id;
            private set => this.RaiseAndSetIfChanged(ref _id, value);
        }

        /// <summary>
        /// Plain auto-property, so unlike Id it raises no change notification.
        /// </summary>
        public int ClienteId { get; set; }

        /// <summary>
        /// Set only by SalvarAsync, after the save returns.
        /// </summary>
        public bool Voltar
        {
            get => _voltar;
            private set => this.RaiseAndSetIfChanged(ref _voltar, value);
        }

        public ReactiveCommand<Unit, Unit> SalvarCommand { get; }

        /// <summary>
        /// Reads Selecionado from both selects, so each must have an item selected.
        /// </summary>
        private EdicaoAtendimentoViewState ObterViewState()
        {
            return new EdicaoAtendimentoViewState(
                id: Id,
                clienteId: ClienteId,
                horario: ObterViewStateDoHorario(),
                tipo: new SelectViewState(MeioDeContato.Selecionado.Id, MeioDeContato.Selecionado.Texto),
                resultado: new SelectViewState(Resultado.Selecionado.Id, Resultado.Selecionado.Texto),
                detalhes: Detalhes.Valor);
        }

        /// <summary>
        /// Combines the date and time fields: a date at midnight plus 14:30 gives that date at
        /// 14:30. Without a time the result is midnight of the date; without a date it is null.
        /// </summary>
        private DateTime? ObterViewStateDoHorario()
        {
            if (Data.Valor == null)
            {
                return null;
            }

            var horario = Data.Valor.Value;

            if (Hora.Valor != null)
            {
                horario = horario.Add(Hora.Valor.Value);
            }

            return horario;
        }

        public void AtualizarViewState(EdicaoAtendimentoViewState viewState)
        {
            Id = viewState.Id;
            ClienteId = viewState.ClienteId;
            // Horario is split back into the date and time fields. With the placeholder's
            // DateTime.MaxValue, Data gets that date and Hora gets 23:59:59.9999999.
            Data.Valor = viewState.Horario.Date;
            Hora.Valor = viewState.Horario.TimeOfDay;
            MeioDeContato.AtualizarViewState(viewState.Tipo);
            Resultado.AtualizarViewState(viewState.Resultado);
            Detalhes.Valor = viewState.Detalhes;
        }

        private void AtualizarEstadoParaPlaceholder()
        {
            AtualizarViewState(EdicaoAtendimentoViewState.CreatePlaceholder());
        }

        private async Task InitAsync()
        {
            AtualizarEstadoParaPlaceholder();
            await LoadDataAsync();
        }

        private async Task LoadDataAsync()
        {
            // Clonar replaces only ClienteId, so every other value comes from the controller's
            // new-record state.
            var viewState = Parametros.AtendimentoId == 0 ?
                (await EdicaoAtendimentoController.ObterViewStateParaCadastroAsync()).Clonar(clienteId: Parametros.ClienteId) :
                await EdicaoAtendimentoController.ObterViewStateParaEdicaoAsync(Parametros.AtendimentoId);
            AtualizarViewState(viewState);
        }

        /// <summary>
        /// Data and Hora are written only when not null, and Hora is stored as its tick count in a
        /// long. Absent keys are skipped on restore, so those fields keep the loaded values.
        /// </summary>
        public void Preservar(SerializationInfo info)
        {
            info.AddValue(nameof(Id), Id);
            info.AddValue(nameof(ClienteId), ClienteId);
            if (Data.Valor != null)
            {
                info.AddValue(nameof(Data), Data.Valor.Value);
            }
            if (Hora.Valor != null)
            {
                info.AddValue(nameof(Hora), Hora.Valor.Value.Ticks);
            }
            info.AddValue(nameof(MeioDeContato), MeioDeContato.Selecionado.Id);
            info.AddValue(nameof(Resultado), Resultado.Selecionado.Id);
            info.AddValue(nameof(Detalhes), Detalhes.Valor);
        }

        public void Restaurar(SerializationInfo info)
        {
            // The restore task is passed to TaskExceptions.TentarExecutar rather than awaited, so
            // this method returns before the values are restored.
            TaskExceptions.TentarExecutar(RestaurarAsync(info));
        }

        public async Task RestaurarAsync(SerializationInfo info)
        {
            // Waiting for initialization keeps LoadDataAsync from overwriting the restored values
            // afterwards.
            await Initialization;

            // Walks only the entries actually stored, so names that are missing or unknown are
            // ignored.
            var enumerator = info.GetEnumerator();
            while (enumerator.MoveNext())
            {
                var entry = enumerator.Current;

                switch (entry.Name)
                {
                    case nameof(Id):
                        Id = info.GetInt32(nameof(Id));
                        break;

                    case nameof(ClienteId):
                        ClienteId = info.GetInt32(nameof(ClienteId));
                        break;

                    case nameof(Data):
                        Data.Valor = info.GetDateTime(nameof(Data));
                        break;

                    case nameof(Hora):
                        var tempo = info.GetInt64(nameof(Hora));
                        // Rebuilds the time of day from the ticks stored by Preservar.
                        Hora.Valor = new TimeSpan(tempo);
                        break;

                    case nameof(MeioDeContato):
                        MeioDeContato.SelecionarItemOuDefault(info.GetInt32(nameof(MeioDeContato)));
                        break;

                    case nameof(Resultado):
                        Resultado.SelecionarItemOuDefault(info.GetInt32(nameof(Resultado)));
                        break;

                    case nameof(Detalhes):
                        Detalhes.Valor = info.GetString(nameof(Detalhes));
                        break;
                }
            }
        }

        private async Task SalvarAsync()
        {
            // Id is updated before Voltar is raised, so anything reacting to Voltar already sees
            // the saved record's ID.
            Id = await EdicaoAtendimentoController.SalvarAsync(ObterViewState());
            Voltar = true;
        }
    }

    public sealed class EdicaoAtendimentoViewState
    {
        /// <summary>
        /// Missing arguments become defaults: ClienteId 0, Horario DateTime.MaxValue and
        /// placeholder selects.
        /// </summary>
        public EdicaoAtendimentoViewState(int id = 0, int? clienteId = null, DateTime? horario = null, SelectViewState tipo = null, SelectViewState resultado = null, string detalhes = "")
        {
            Id = id;
            ClienteId = clienteId ?? default;
            Horario = horario ?? DateTime.MaxValue;
            Tipo = tipo ?? SelectViewState.CreatePlaceholder();
            Resultado = resultado ?? SelectViewState.CreatePlaceholder();
            Detalhes = detalhes;
        }

        public int Id { get; }
        public int ClienteId { get; }
        public DateTime Horario { get; }
        public SelectViewState Tipo { get; }
        public SelectViewState Resultado { get; }
        public string Detalhes { get; }

        public static EdicaoAtendimentoViewState CreatePlaceholder()
        {
            return new EdicaoAtendimentoViewState();
        }

        /// <summary>
        /// A null argument keeps the current value, so Clonar cannot clear a field.
        /// </summary>
        public EdicaoAtendimentoViewState Clonar(int? id = null, int? clienteId = null, DateTime? horario = null, SelectViewState tipo = null, SelectViewState resultado = null, string detalhes = null)
        {
            return new EdicaoAtendimentoViewState(
                id ?? Id,
                clienteId ?? ClienteId,
                horario ?? Horario,
                tipo ?? Tipo,
                resultado ?? Resultado,
                detalhes ?? Detalhes);
        }
    }

    /// <summary>
    /// Turns navigation to the result-editing screen into one task that completes only when
    /// AoVoltarDaEdicaoResultadoAtendimentoAsync is called.
    /// </summary>
    public class FluxoParaRegistrarResultadoDoAtendimento
    {
        private readonly Infraestrutura.UI.Navegacao.NavegacaoService<Agenda.UI.EdicaoResultadoAtendimentoParametros> _navegacaoService;
        private TaskCompletionSource<Unit> _taskCompletionSource;

        public FluxoParaRegistrarResultadoDoAtendimento(Infraestrutura.UI.Navegacao.NavegacaoService<Agenda.UI.EdicaoResultadoAtendimentoParametros> navegacaoService)
        {
            _navegacaoService = navegacaoService;
        }

        public async Task ExecutarAsync(int? atendimentoId)
        {
            // A null ID returns at once, without navigating.
            if (atendimentoId == null)
            {
                return;
            }

            // Created before navigating, so a return callback that arrives during navigation
            // already finds a source to complete.
            _taskCompletionSource = new TaskCompletionSource<Unit>();

            var parametros = Agenda.UI.EdicaoResultadoAtendimentoParametros.MakeRegistrarResultadoAtendimento(atendimentoId.Value);
            await _navegacaoService.NavegarAsync(parametros);

            // Stays pending until the return callback completes this source.
            await _taskCompletionSource.Task;
        }

        public Task AoVoltarDaEdicaoResultadoAtendimentoAsync()
        {
            // The null check makes a call with no pending flow do nothing. Clearing the field
            // afterwards keeps a second call from calling SetResult again, which would throw
            // InvalidOperationException.
            _taskCompletionSource?.SetResult(Unit.Default);
            _taskCompletionSource = null;
            return Task.CompletedTask;
        }
    }
}
