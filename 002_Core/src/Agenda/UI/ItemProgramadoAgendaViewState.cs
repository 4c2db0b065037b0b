/*
 * Immutable snapshot of one scheduled agenda entry: it wraps a summary state and adds the
 * attendance id and the done, deleted, editable, recurrence and order values, all set once through
 * the constructor. The Eh... flags are recomputed from those values and the summary on each read,
 * so the view can decide which icons to show without keeping extra state. The static pair of
 * equivalence checks lets a list tell whether two snapshots are the same entry, by summary Id
 * only, and whether the content it shows has changed.
 */
using System;
using Core.Clientes.Atendimentos;

namespace Core.Agenda.UI
{
    public class ItemProgramadoAgendaViewState
    {
        public ItemProgramadoAgendaViewState(ItemSumarioAgendaViewState sumario, bool realizado = false, int? idDoAtendimento = null, SituacaoDaVisita? situacaoDaVisita = null, bool excluido = false, bool editavel = false, int? recorrenciaId = null, int ordem = 0)
        {
            this.Sumario = sumario;
            this.Realizado = realizado;
            this.IdDoAtendimento = idDoAtendimento;
            this.SituacaoDaVisita = situacaoDaVisita;
            this.Excluido = excluido;
            this.Editavel = editavel;
            this.RecorrenciaId = recorrenciaId;
            this.Ordem = ordem;
        }

        public int? IdDoAtendimento { get; }
        public bool Realizado { get; }
        public bool Excluido { get; }
        public SituacaoDaVisita? SituacaoDaVisita { get; }
        public ItemSumarioAgendaViewState Sumario { get; }
        public bool Editavel { get; }
        public int? RecorrenciaId { get; }
        public int Ordem { get; }
        /// <summary>
        /// Whether the check-in icon shows is decided by the view model's static rule from the
        /// attendance id and the summary's event type.
        /// </summary>
        public bool EhVisivelIconeDoCheckIn => ItemProgramadoAgendaViewModel.ObterVisibilidadeDoIconeDeCheckIn(this.IdDoAtendimento, this.Sumario.Tipo);
        /// <summary>
        /// Map and phone icons appear only when the summary has a non-blank address or phone, so
        /// null, empty or whitespace-only values all hide them.
        /// </summary>
        public bool EhVisivelIconeDoMapa => !String.IsNullOrWhiteSpace(this.Sumario.Endereco);
        public bool EhVisivelIconeDoTelefone => !String.IsNullOrWhiteSpace(this.Sumario.Telefone);
        /// <summary>
        /// An entry counts as part of a route whenever it carries a recurrence id, whatever that
        /// id's value is.
        /// </summary>
        public bool EhItemDoRoteiro => this.RecorrenciaId.HasValue;

        /// <summary>
        /// The check-in/check-out access flag is read from AtendimentoService on every call, so the
        /// description follows the current permission rather than one captured at construction.
        /// </summary>
        public String ObterDescricaoDaAcaoDeVisita() 
            => AcaoDoItemProgramadoViewModel.ObterDescricaoDaAcaoDeVisita(this, AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut());

        /// <summary>
        /// Sample state for previews; the other constructor arguments keep their defaults: not
        /// done, not deleted, not editable, no recurrence and order 0.
        /// </summary>
        public static ItemProgramadoAgendaViewState CreateLoremIpsum(int id) 
            => new ItemProgramadoAgendaViewState(ItemSumarioAgendaViewState.CreateLoremIpsum(id), idDoAtendimento: null, situacaoDaVisita: null);

        public static ItemProgramadoAgendaViewState CreatePlaceholder()
            => new ItemProgramadoAgendaViewState(ItemSumarioAgendaViewState.CreatePlaceholder(), idDoAtendimento: null, situacaoDaVisita: null);

        public static Boolean SaoEntidadesEquivalentes(ItemProgramadoAgendaViewState item, ItemProgramadoAgendaViewState outroItem)
            => ItemSumarioAgendaViewState.SaoEntidadesEquivalentes(item.Sumario, outroItem.Sumario);

        /// <summary>
        /// Content equality combines the summary's content with the attendance id, the done flag
        /// and the visit status.
        /// </summary>
        public static Boolean SaoConteudosEquivalentes(ItemProgramadoAgendaViewState item, ItemProgramadoAgendaViewState outroItem)
            => ItemSumarioAgendaViewState.SaoConteudosEquivalentes(item.Sumario, outroItem.Sumario) &&
            item.IdDoAtendimento == outroItem.IdDoAtendimento &&
            item.Realizado == outroItem.Realizado &&
            item.SituacaoDaVisita == outroItem.SituacaoDaVisita &&
            item.IdDoAtendimento == outroItem.IdDoAtendimento;
    }
}
