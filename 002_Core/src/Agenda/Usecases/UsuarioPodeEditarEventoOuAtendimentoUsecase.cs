/*
 * Decides edit permission: only the collaborator who owns the event or atendimento may edit it.
 * Events that belong to a recurrence are never editable, even by their owner.
 */
using Core.Clientes.Atendimentos;

namespace Core.Agenda.Usecases
{
    public static class UsuarioPodeEditarEventoOuAtendimentoUsecase
    {
        public static bool Executar(
            int usuarioId,
            Evento evento
            )
        {
            if (usuarioId != evento.ColaboradorId)
                return false;

            return !evento.RecorrenciaId.HasValue;
        }

        public static bool Executar(
            int usuarioId,
            Atendimento atendimento
            )
        {
            return usuarioId == atendimento.ColaboradorId;
        }
    }
}
