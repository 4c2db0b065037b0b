/*
 * Loads the detail screen for an agenda event or an atendimento inside AppTask.Run. A pending
 * event is shown from the event itself. A realized event is shown from its atendimento when one
 * exists, otherwise from the event. Each conversion gathers client, responsible, route name, visit
 * status, result and edit permission. Any exception is logged with the model name and id, and a
 * missing record or a failure becomes a placeholder view state, so callers never receive null.
 */
using Core.Agenda.Usecases;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Colaboradores;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Roteirizacao.UseCases;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Agenda.UI
{
    public static class DetalheAgendaController
    {
        public static async Task<DetalheAgendaViewState> ObterDetalheDoEventoAsync(
            int id)
        {

            return await AppTask.Run(() =>
            {
                var evento = AgendaService.ObterEvento(id);

                // An unknown id yields a placeholder rather than an exception or null.
                if (evento == null)
                {
                    return DetalheAgendaViewState.CreatePlaceholder();
                }

                if (!evento.Realizado)
                {
                    return ConverterModelParaViewState(evento);
                }

                // Realized events prefer their atendimento because only that conversion fills the
                // result, the end time and the reason text.
                var atendimento = AtendimentoService.ObterAtendimentoPorEvento(evento.ID);

                if (atendimento != null)
                {
                    return ConverterModelParaViewState(atendimento);
                }
                
                // A realized event without an atendimento, such as one completed without a client
                // by RealizarEventoUsecase, is still shown from the event.
                return ConverterModelParaViewState(evento);
            });
        }

        public static async Task<DetalheAgendaViewState> ObterDetalheDoAtendimentoAsync(
            int id)
        {
            return await AppTask.Run(() =>
            {
                var atendimento = AtendimentoService.ObterAtendimento(id);

                if (atendimento == null) 
                {
                    return DetalheAgendaViewState.CreatePlaceholder();
                }

                return ConverterModelParaViewState(atendimento);
            });
        }

        /// <summary>
        /// Maps an event into the detail state. Missing client or collaborator data becomes empty
        /// strings, id 0 or false. The result is always a placeholder on this path, even for a
        /// realized event.
        /// </summary>
        private static DetalheAgendaViewState ConverterModelParaViewState(Evento evento)
        {
            try
            {
                var cliente = AgendaService.ObterCliente(evento);
                var colaborador = AgendaService.ObterColaborador(evento);
                // Only visits have a visit situation; every other type passes null.
                var situacaoDaVisita = evento.TipoEnum != TiposDeEventoEnum.Visita
                    ? (SituacaoDaVisita?)null
                    : AtendimentoService.ObterSituacaoDaVisita(evento.ID);

                return new DetalheAgendaViewState(
                    id: evento.ID,
                    model: DetalheAgendaModelEnum.Evento,
                    horario: evento.DataEvento,
                    detalhes: evento.Descricao,
                    clienteId: cliente?.ID,
                    cliente: cliente?.Nome ?? string.Empty,
                    cnpj: cliente?.CNPJ ?? string.Empty,
                    idResponsavel: colaborador?.ID ?? 0,
                    responsavel: colaborador?.Nome ?? string.Empty,
                    tipo: evento.TipoEnum,
                    roteiro: ObterNomeDoRoteiroUseCaseFactory.Make().Executar(evento.RecorrenciaId),
                    telefone: cliente?.PrimeiroTelefone ?? string.Empty,
                    endereco: cliente != null ? Formatacao.Endereco(cliente) : string.Empty,
                    realizado: evento.Realizado,
                    ehPessoaFisica: cliente?.IsPessoaFisica ?? false,
                    situacaoDaVisita: situacaoDaVisita,
                    resultado: ResultadoViewState.CreatePlaceholder(),
                    excluido: evento.Excluido,
                    editavel: UsuarioPodeEditarEventoOuAtendimentoUsecase.Executar(Sessao.sessao.ColaboradorId, evento));
            }
            catch (Exception ex)
            {
                // Error metadata records the model kind and the id. The id is read null-safely so
                // logging cannot throw on its own.
                var metadadosDoErro = new Dictionary<string, string>
                    {
                        { "Model", "Evento" },
                        { "ID", evento?.ID.ToString() ?? string.Empty }
                    };

                DevLogGateway.LogarErro(ex, metadadosDoErro);
                return DetalheAgendaViewState.CreatePlaceholder();
            }
        }

        /// <summary>
        /// Maps an atendimento into the detail state. It is always marked realized and carries the
        /// full result view state from AgendaController.
        /// </summary>
        private static DetalheAgendaViewState ConverterModelParaViewState(Atendimento atendimento)
        {
            try
            {
                var cliente = AtendimentoService.ObterCliente(atendimento);
                var colaborador = AtendimentoService.ObterColaborador(atendimento);
                var situacaoDaVisita = atendimento.TipoEnum != TiposDeEventoEnum.Visita
                    ? (SituacaoDaVisita?)null
                    : AtendimentoService.ObterSituacaoDaVisita(atendimento);

                return new DetalheAgendaViewState(
                        id: atendimento.ID,
                        model: DetalheAgendaModelEnum.Atendimento,
                        horario: atendimento.DataFim.GetValueOrDefault(),
                        detalhes: atendimento.Motivo ?? string.Empty,
                        clienteId: cliente?.ID,
                        cliente: cliente?.Nome ?? string.Empty,
                        cnpj: cliente?.CNPJ ?? string.Empty,
                        idResponsavel: colaborador?.ID ?? 0,
                        responsavel: colaborador?.Nome ?? string.Empty,
                        tipo: atendimento.TipoEnum,
                        roteiro: ObterNomeDoRoteiroUseCaseFactory.Make().Executar(atendimento),
                        telefone: cliente?.PrimeiroTelefone ?? string.Empty,
                        endereco: cliente != null ? Formatacao.Endereco(cliente) : string.Empty,
                        realizado: true,
                        ehPessoaFisica: cliente?.IsPessoaFisica ?? false,
                        situacaoDaVisita: situacaoDaVisita,
                        resultado: AgendaController.ObterResultadoViewState(atendimento),
                        excluido: atendimento.Excluido,
                        editavel: UsuarioPodeEditarEventoOuAtendimentoUsecase.Executar(Sessao.sessao.ColaboradorId, atendimento));
            }
            catch (Exception ex)
            {
                var metadadosDoErro = new Dictionary<string, string>
                    {
                        { "Model", "Atendimento" },
                        { "ID", atendimento?.ID.ToString() ?? string.Empty }
                    };

                DevLogGateway.LogarErro(ex, metadadosDoErro);
                return DetalheAgendaViewState.CreatePlaceholder();
            }
        }
    }
}
