/*
 * Resolves the roteiro name behind a completed item by following links from the item to an Evento,
 * or through an Atendimento to its Evento. It then takes the Evento's recurrence id and uses that
 * to find the Roteiro. The three Executar overloads call one another in that order, and any broken
 * link along the chain yields an empty string instead of null.
 */
using Core.Agenda;
using Core.Clientes.Atendimentos;
using Core.Roteirizacao.Gateways;

namespace Core.Roteirizacao.UseCases
{
    public class ObterNomeDoRoteiroUseCase
    {
        private readonly IRoteiroGateway _roteiroGateway;

        public ObterNomeDoRoteiroUseCase(IRoteiroGateway roteiroGateway)
        {
            _roteiroGateway = roteiroGateway;
        }

        public string Executar(ItemRealizado itemRealizado)
        {
            // Any entity other than Evento is treated as an atendimento id.
            if (itemRealizado.Entidade == (int)ItemRealizadoEntidade.Evento)
            {
                Evento evento = AgendaService.ObterEvento(itemRealizado.Id);
                if (evento == null) return string.Empty;
                return Executar(evento.RecorrenciaId);
            }

            Atendimento atendimento = AtendimentoService.ObterAtendimento(itemRealizado.Id);

            if (atendimento == null) return string.Empty;

            return Executar(atendimento);
        }

        public string Executar(Atendimento atendimento)
        {
            // Atendimentos not tied to an event belong to no roteiro.
            if (!atendimento.EventoId.HasValue) return string.Empty;

            Evento evento = AgendaService.ObterEvento(atendimento.EventoId.Value);

            if (evento == null) return string.Empty;

            return Executar(evento.RecorrenciaId);
        }

        public string Executar(int? recorrenciaId)
        {
            if (!recorrenciaId.HasValue) return string.Empty;

            var roteiro = _roteiroGateway.ObterPorIdDaRecorrencia(recorrenciaId.Value);

            // A recurrence with no roteiro, or a roteiro with a null name, both give an empty
            // string.
            return roteiro?.Nome ?? string.Empty;
        }
    }
}
