using Core.Agenda;
using Core.Agenda.UI;
using Core.Roteirizacao.Gateways;
using System.Threading.Tasks;

namespace Core.Roteirizacao.UseCases
{
    public static class CriarEventoDoRoteiroUseCase
    {
        /// <summary>
        /// Only a roteiro item whose Sumario.Id is 0 is persisted. The roteiro lookup and the save
        /// run inside AppTask.Run. Any other item comes back untouched. On a save, the new event id
        /// is written into the same item instance, which is then returned.
        /// </summary>
        public static async Task<ItemProgramadoAgendaViewState> CriarEventoNoBancoSeForEventoComputadoDeRoteirizacaoAsync(ItemProgramadoAgendaViewState item)
        {
            // Already-saved items and non-roteiro items pass through, so calling this twice on one
            // item saves at most once.
            if (!DeveCriarEvento(item)) return item;

            int idDoEventoSalvoNoBanco = await Infraestrutura.Threading.Tasks.AppTask.Run(() =>
            {
                // Requires RecorrenciaId and Sumario.IdDoCliente to have values; Nullable.Value
                // throws InvalidOperationException otherwise.
                var roteiro = RoteiroGatewayFactory.Make().ObterPorIdDaRecorrencia(item.RecorrenciaId.Value);
                return SalvarEvento(roteiro, item.Sumario.IdDoCliente.Value, item.Sumario.Horario).ID;
            });

            // Mutates the caller's item; the next call then sees a nonzero Id and skips creation.
            item.Sumario.Id = idDoEventoSalvoNoBanco;
            return item;
        }

        private static bool DeveCriarEvento(ItemProgramadoAgendaViewState item)
        {
            return item.EhItemDoRoteiro && item.Sumario.Id == 0;
        }

        private static Evento SalvarEvento(Roteiro roteiro, int clienteId, System.DateTime dataEvento)
        {
            // Company, collaborator and recurrence come from the roteiro; client and date come
            // from the computed agenda item.
            Evento evento = new Evento()
            {
                EmpresaId = roteiro.EmpresaId,
                Tipo = (int)TiposDeEventoEnum.Visita,
                ClienteId = clienteId,
                ColaboradorId = roteiro.ColaboradorId,
                RecorrenciaId = roteiro.RecorrenciaId,
                DataEvento = dataEvento,
            };

            AgendaService.Salvar(evento);
            return evento;
        }
    }
}
