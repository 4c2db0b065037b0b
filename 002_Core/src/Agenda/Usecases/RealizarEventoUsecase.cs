/*
 * Marks an event as done. A missing or already-realized event is left untouched, so repeated calls
 * do nothing. An event with a client first gets an atendimento and is then saved with
 * GerouAtendimento set. An event without a client is only saved as realized.
 */
using Core.Clientes.Atendimentos;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;

namespace Core.Agenda.Usecases
{
    public static class RealizarEventoUsecase
    {
        public static void Executar(int eventoId)
        {
            var evento = AgendaService.ObterEvento(eventoId);

            if (evento == null)
                return;

            if (evento.Realizado)
                return;

            if (!evento.ClienteId.HasValue)
            {
                RealizarEvento(evento);
                return;
            }

            RealizarEventoComCliente(evento);
        }

        static void RealizarEvento(Evento evento, bool gerouAtendimento = false)
        {
            evento.Realizado = true;
            evento.GerouAtendimento = gerouAtendimento;
            evento.Salvar();
        }

        static void RealizarEventoComCliente(Evento evento)
        {
            // The atendimento is created before the event is saved. A failure there leaves the
            // event unrealized.
            CriarAtendimento(evento);
            RealizarEvento(evento, true);
        }

        static void CriarAtendimento(Evento evento)
        {
            // An existing atendimento for the event is reused, so this path creates at most one
            // per event.
            if (AtendimentoService.ObterAtendimentoPorEvento(evento.ID) != null)
                return;

            AtendimentoService.CriarAtendimento(evento);
        }      
    }
}
