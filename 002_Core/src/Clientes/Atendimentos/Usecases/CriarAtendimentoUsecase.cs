/*
 * Creates and saves atendimentos for a client. Executar keeps the given type and stamps start and
 * end with the current time. ExecutarCheckInCheckOut forces the Visita type and clears both dates
 * and the description before saving. Both build the record in CriarAtendimento, which copies the
 * linked event's description into Motivo when an event id is given.
 */
using System;
using Core.Agenda;
using Core.Infraestrutura.Utils;

namespace Core.Clientes.Atendimentos.Usecases
{
    public static class CriarAtendimentoUsecase
    {
        public static Atendimento Executar(int empresaId, int colaboradorId, int clienteId, TiposDeEventoEnum tipo, int? eventoId = null)
        {
            var atendimento = CriarAtendimento(empresaId, colaboradorId, clienteId, tipo, eventoId);
            AtendimentoGateway.Salvar(atendimento);

            return atendimento;
        }

        public static Atendimento ExecutarCheckInCheckOut(int empresaId, int colaboradorId, int clienteId, int? eventoId = null)
        {
            var atendimento = CriarAtendimento(empresaId, colaboradorId, clienteId, TiposDeEventoEnum.Visita, eventoId);
            // Without DataFim the visit counts as open for AtendimentoService until an end date is
            // stored.
            atendimento.DataInicio = null;
            atendimento.DataFim = null;
            atendimento.Descricao = string.Empty;
            AtendimentoGateway.Salvar(atendimento);
            return atendimento;
        }

        private static Atendimento CriarAtendimento(int empresaId, int colaboradorId, int clienteId, TiposDeEventoEnum tipo, int? eventoId)
        {
            // An event id triggers an agenda lookup; with no id or no event found, Motivo is the
            // empty string.
            var evento = eventoId != null ? AgendaService.ObterEvento(eventoId.Value) : null;

            return new Atendimento
            {
                ClienteId = clienteId,
                EventoId = eventoId,
                ColaboradorId = colaboradorId,
                DataInicio = DateTime.Now,
                DataFim = DateTime.Now,
                EmpresaId = empresaId,
                Tipo = (int)tipo,
                Motivo = evento?.Descricao ?? string.Empty,
            };
        }
    }
}
