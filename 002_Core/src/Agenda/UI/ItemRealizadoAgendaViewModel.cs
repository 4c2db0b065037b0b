/*
 * Reactive view model for an agenda entry that has already happened. It pushes a state snapshot
 * into its summary and result child view models and keeps the entity kind, which decides whether
 * tapping the entry can open a detail screen.
 */
using System.Threading.Tasks;
using Core.Clientes.Atendimentos;
using Core.Infraestrutura.UI.Navegacao;
using ReactiveUI;

namespace Core.Agenda.UI
{
    public class ItemRealizadoAgendaViewModel : ReactiveObject
    {
        private ItemRealizadoEntidade _entidade;

        public ItemRealizadoEntidade Entidade
        {
            get => _entidade;
            private set => this.RaiseAndSetIfChanged(ref _entidade, value);
        }
        public ItemSumarioAgendaViewModel Sumario { get; } = new ItemSumarioAgendaViewModel();
        public ResultadoViewModel Resultado { get; } = new ResultadoViewModel();
        public NavegacaoService<DetalheAgendaParametros> NavegarParaDetalhe { get; internal set; }

        /// <summary>
        /// A null snapshot is replaced by the placeholder snapshot, which is never null, so the
        /// recursion through AtualizarEstadoParaPlaceholder stops after one step.
        /// </summary>
        public void AtualizarViewState(ItemRealizadoAgendaViewState viewState)
        {
            if (viewState is null)
            {
                this.AtualizarEstadoParaPlaceholder();
                return;
            }

            this.Sumario.AtualizarViewState(viewState.Sumario);
            this.Resultado.AtualizarViewState(viewState.Resultado);
            this.Entidade = viewState.Entidade;
        }

        public void AtualizarEstadoParaPlaceholder() => this.AtualizarViewState(ItemRealizadoAgendaViewState.CreatePlaceholder());

        public async Task NotificarNavegarParaDetalheAsync()
        {
            // Events have no attendance detail, so navigation is skipped for them; for any other
            // kind, NavegarParaDetalhe must already be assigned before the await below.
            if (this.Entidade == ItemRealizadoEntidade.Evento)
            {
                return;
            }

            // The summary's Id is passed as the attendance id for the detail screen.
            var parametros = DetalheAgendaParametros.CriarParaDetalheDoAtendimento(this.Sumario.Id);
            await this.NavegarParaDetalhe.NavegarAsync(parametros);
        }
    }
}
