/*
 * Holds the reactive label of the action button for a scheduled agenda item. Client visits show
 * "Fazer check-in" or "Fazer check-out" according to the visit's state, but only when the
 * check-in/check-out feature is accessible. Every other item, and the placeholder state, shows
 * "Realizar".
 */
using Core.Clientes.Atendimentos;
using Core.Infraestrutura.Utils;
using ReactiveUI;
using System;

namespace Core.Agenda.UI
{
    public sealed class AcaoDoItemProgramadoViewModel : ReactiveObject
    {
        public const string DescricaoPadrao = "Realizar";
        string _descricao;
        /// <summary>
        /// The access check runs on the first AtualizarViewState call and is then reused for the
        /// lifetime of this instance.
        /// </summary>
        readonly Lazy<bool> _possuiAcessoNovaAgenda =
            new Lazy<bool>(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);

        public AcaoDoItemProgramadoViewModel() { }

        public string Descricao
        {
            get { return _descricao; }
            private set { this.RaiseAndSetIfChanged(ref _descricao, value); }
        }

        /// <summary>
        /// Each guard falls back to "Realizar": no feature access, no client, or a non-visit type.
        /// A completed visit also gets "Realizar". A visit state outside the three listed yields an
        /// empty label.
        /// </summary>
        public static string ObterDescricaoDaAcaoDeVisita(ItemProgramadoAgendaViewState viewState, bool possuiAcessoNovaAgenda)
        {
            if (!possuiAcessoNovaAgenda)
            {
                return DescricaoPadrao;
            }

            if (!viewState.Sumario.IdDoCliente.HasValue)
            {
                return DescricaoPadrao;
            }

            if (viewState.Sumario.Tipo != TiposDeEventoEnum.Visita)
            {
                return DescricaoPadrao;
            }

            var acao = viewState.SituacaoDaVisita switch
            {
                SituacaoDaVisita.VisitaProgramada => "Fazer check-in",
                SituacaoDaVisita.VisitaIniciada => "Fazer check-out",
                SituacaoDaVisita.VisitaRealizada => DescricaoPadrao,
                _ => string.Empty
            };

            return acao;
        }
        public void AtualizarViewState(ItemProgramadoAgendaViewState viewState) 
        {
            // Non-visits skip the helper entirely, so the lazy access check is never triggered for
            // them.
            Descricao = viewState.Sumario.Tipo == TiposDeEventoEnum.Visita ?
                ObterDescricaoDaAcaoDeVisita(viewState, _possuiAcessoNovaAgenda.Value) :
                DescricaoPadrao;
        }

        public void AtualizarEstadoParaPlaceholder() => Descricao = DescricaoPadrao;
    }
}
