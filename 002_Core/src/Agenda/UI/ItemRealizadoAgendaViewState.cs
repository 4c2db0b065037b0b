/*
 * Immutable snapshot of a completed agenda entry, pairing a summary with a result state and an
 * entity kind that defaults to an attendance. Its Possui... flags are recomputed from the result
 * on every read and tell the view which parts of the card to show: check-in, order, result chip,
 * description and separator. Resultado must be non-null for any of those flags to be read.
 */
using Core.Clientes.Atendimentos;

namespace Core.Agenda.UI
{
    public class ItemRealizadoAgendaViewState
    {
        public ItemRealizadoAgendaViewState(ItemSumarioAgendaViewState sumario, ResultadoViewState resultado, ItemRealizadoEntidade entidade = ItemRealizadoEntidade.Atendimento)
        {
            this.Sumario = sumario;
            this.Resultado = resultado;
            this.Entidade = entidade;
        }

        public ItemSumarioAgendaViewState Sumario { get; }
        public ResultadoViewState Resultado { get; }
        public ItemRealizadoEntidade Entidade { get; }
        public bool PossuiCheckIn => this.Resultado.PossuiCheckIn;
        public bool PossuiPedido => this.Resultado.Pedido != null;
        /// <summary>
        /// The combined flags let the layout toggle a whole row when either of its two parts is
        /// present.
        /// </summary>
        public bool PossuiCheckInOuPedido => this.PossuiCheckIn || this.PossuiPedido;
        /// <summary>
        /// Blank or whitespace-only result text hides the chip in the same way a null one does.
        /// </summary>
        public bool PossuiChipResultado => !string.IsNullOrWhiteSpace(this.Resultado.Resultado);
        public bool PossuiDescricao => !string.IsNullOrWhiteSpace(this.Resultado.Descricao);
        public bool PossuiChipResultadoOuDescricao => this.PossuiChipResultado || this.PossuiDescricao;
        /// <summary>
        /// The separator shows whenever any one of the four parts is present; for example, a record
        /// with only an order still gets the separator.
        /// </summary>
        public bool VisibilidadeSeparador => this.PossuiChipResultado || this.PossuiDescricao || this.PossuiCheckIn || this.PossuiPedido;

        public static ItemRealizadoAgendaViewState CreateLoremIpsum(int id)
            => new ItemRealizadoAgendaViewState(ItemSumarioAgendaViewState.CreateLoremIpsum(id), ResultadoViewState.CreateLoremIpsum());

        /// <summary>
        /// The placeholder keeps the default Atendimento kind, so a placeholder entry is not
        /// treated as an event when navigating.
        /// </summary>
        public static ItemRealizadoAgendaViewState CreatePlaceholder()
            => new ItemRealizadoAgendaViewState(ItemSumarioAgendaViewState.CreatePlaceholder(), ResultadoViewState.CreatePlaceholder());

        public static bool SaoEntidadesEquivalentes(ItemRealizadoAgendaViewState item, ItemRealizadoAgendaViewState outroItem)
            => ItemSumarioAgendaViewState.SaoEntidadesEquivalentes(item.Sumario, outroItem.Sumario);

        /// <summary>
        /// Content equality compares only the summary and the result; the entity kind takes no
        /// part.
        /// </summary>
        public static bool SaoConteudosEquivalentes(ItemRealizadoAgendaViewState item, ItemRealizadoAgendaViewState outroItem)
            => ItemSumarioAgendaViewState.SaoConteudosEquivalentes(item.Sumario, outroItem.Sumario) &&
            ResultadoViewState.SaoConteudosEquivalentes(item.Resultado, outroItem.Resultado);
    }
}
