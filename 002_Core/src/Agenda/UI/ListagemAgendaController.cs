/*
 * Turns agenda data into view states for the scheduled and completed agenda lists, and forwards
 * complete, delete and result-check actions to the services. Each public async method hands its
 * service call to AppTask.Run and awaits it. Scheduled lists come from Evento records and
 * completed lists from ItemRealizado records. The single-item lookups also map Evento and
 * Atendimento records. A mapping failure is logged and turned into a placeholder, so one bad
 * record does not fail the whole list. The static roteiro-name use case is built once and shared
 * by all three mappings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Core.Agenda.Gateways;
using Core.Agenda.Usecases;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Roteirizacao.UseCases;

namespace Core.Agenda.UI
{
    public static class ListagemAgendaController
    {
        /// <summary>
        /// Created once when the class is first used, and reused by every conversion below.
        /// </summary>
        static ObterNomeDoRoteiroUseCase _obterNomeDoRoteiroUseCase = ObterNomeDoRoteiroUseCaseFactory.Make();

        public static FiltroDeEvento ObterFiltroPadraoDosProgramados()
        {
            // Default filter for the scheduled list: events not yet completed that are still in
            // the future.
            return new FiltroDeEvento().NaoRealizados().SomenteFuturos();
        }

        public static FiltroDeAtendimento ObterFiltroPadraoDosRealizados()
        {
            // DateTime.Today is local midnight, so the window starts three calendar months before
            // today at midnight.
            return new FiltroDeAtendimento { InicioDoIntervalo = DateTime.Today.AddMonths(-3) };
        }

        public static async Task<ItemProgramadoAgendaViewState> ObterItemProgramadoAsync(int id)
        {
            return await AppTask.Run(() => ConverterModelParaViewState(AgendaService.ObterEvento(id)));
        }

        public static async Task<ItemRealizadoAgendaViewState> ObterItemRealizadoAsync(int id)
        {
            return await AppTask.Run(() => ConverterModelParaViewState(AtendimentoService.ObterAtendimento(id)));
        }

        public static async Task<List<ItemProgramadoAgendaViewState>> ObterItensProgramadosAsync(Paginacao paginacao, FiltroDaAgenda filtro)
        {
            // Select uses the ConverterModelParaViewState overload that matches the element type
            // the service returns. Failed items come back as placeholders, so the list keeps one
            // entry per record.
            return await AppTask.Run(() => AgendaService.ObterEventos(paginacao, filtro)
                .Select(ConverterModelParaViewState)
                .ToList());
        }

        public static async Task<List<ItemRealizadoAgendaViewState>> ObterItensRealizadosAsync(Paginacao paginacao, FiltroDaAgenda filtro)
        {
            return await AppTask.Run(() => AgendaService.ObterRealizados(paginacao, filtro)
                .Select(ConverterModelParaViewState)
                .ToList());
        }

        /// <summary>
        /// Builds the completed-item view state from an ItemRealizado. Client and collaborator are
        /// looked up by id, and missing ones give empty names, phone and address and a collaborator
        /// id of 0. A missing DataFim becomes DateTime.MinValue. The entity kind comes from casting
        /// realizado.Entidade.
        /// </summary>
        private static ItemRealizadoAgendaViewState ConverterModelParaViewState(ItemRealizado realizado)
        {
            try
            {
                var cliente = ClienteService.ObterCliente(realizado.ClienteId);
                var colaborador = ColaboradorService.ObterColaborador(realizado.ColaboradorId);

                return new ItemRealizadoAgendaViewState(
                    new ItemSumarioAgendaViewState(
                        realizado.Id,
                        realizado.DataFim.GetValueOrDefault(),
                        realizado.TipoEnum,
                        cliente?.ID,
                        cliente?.Nome ?? string.Empty,
                        _obterNomeDoRoteiroUseCase.Executar(realizado),
                        colaborador?.ID ?? 0,
                        colaborador?.Nome ?? string.Empty,
                        cliente?.PrimeiroTelefone ?? string.Empty,
                        cliente?.Endereco ?? string.Empty),
                    AgendaController.ObterResultadoViewState(realizado),
                    (ItemRealizadoEntidade)realizado.Entidade);
            }
            catch (Exception exception)
            {
                // Any exception, including a null realizado, is logged with the model name and the
                // id, or an empty string when realizado is null.
                DevLogGateway.LogarErro(exception, new Dictionary<string, string>
                {
                    { "Model", "ItemRealizado" },
                    { "Id", realizado?.Id.ToString() ?? string.Empty }
                });

                return ItemRealizadoAgendaViewState.CreatePlaceholder();
            }
        }

        /// <summary>
        /// Same mapping as for ItemRealizado, but client and collaborator are resolved from the
        /// Atendimento itself and the entity kind is always Atendimento.
        /// </summary>
        private static ItemRealizadoAgendaViewState ConverterModelParaViewState(Atendimento atendimento)
        {
            try
            {
                var cliente = AtendimentoService.ObterCliente(atendimento);
                var colaborador = AtendimentoService.ObterColaborador(atendimento);

                return new ItemRealizadoAgendaViewState(
                    new ItemSumarioAgendaViewState(
                        atendimento.ID,
                        atendimento.DataFim.GetValueOrDefault(),
                        atendimento.TipoEnum,
                        cliente?.ID,
                        cliente?.Nome ?? string.Empty,
                        _obterNomeDoRoteiroUseCase.Executar(atendimento),
                        colaborador?.ID ?? 0,
                        colaborador?.Nome ?? string.Empty,
                        cliente?.PrimeiroTelefone ?? string.Empty,
                        cliente?.Endereco ?? string.Empty),
                    AgendaController.ObterResultadoViewState(atendimento),
                    ItemRealizadoEntidade.Atendimento);
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(exception, new Dictionary<string, string>
                {
                    { "Model", "Atendimento" },
                    { "ID", atendimento?.ID.ToString() ?? string.Empty }
                });

                return ItemRealizadoAgendaViewState.CreatePlaceholder();
            }
        }

        /// <summary>
        /// Builds the scheduled-item view state. The linked Atendimento id is null when none
        /// exists, and the visit situation is looked up only for Visita events. The address is
        /// composed from the client's street, number, district, city, state and postal code, not
        /// from cliente.Endereco. The roteiro name comes from the event's RecorrenciaId.
        /// </summary>
        private static ItemProgramadoAgendaViewState ConverterModelParaViewState(Evento evento)
        {
            try
            {
                var atendimento = AtendimentoService.ObterAtendimentoPorEvento(evento.ID);
                var situacaoDaVisita = evento.TipoEnum == TiposDeEventoEnum.Visita
                                    ? (SituacaoDaVisita?)AtendimentoService.ObterSituacaoDaVisita(evento.ID)
                                    : null;
                var cliente = AgendaService.ObterCliente(evento);
                var endereco = cliente != null
                             ? Formatacao.EnderecoParaMapa(cliente.Rua, cliente.Numero, cliente.Bairro, cliente.Cidade, cliente.Estado, cliente.CEP)
                             : string.Empty;
                var colaborador = AgendaService.ObterColaborador(evento);

                return new ItemProgramadoAgendaViewState(
                    new ItemSumarioAgendaViewState(
                        evento.ID,
                        evento.DataEvento,
                        evento.TipoEnum,
                        cliente?.ID,
                        cliente?.Nome ?? string.Empty,
                        _obterNomeDoRoteiroUseCase.Executar(evento.RecorrenciaId),
                        colaborador?.ID ?? 0,
                        colaborador?.Nome ?? string.Empty,
                        cliente?.PrimeiroTelefone ?? string.Empty,
                        endereco),
                    evento.Realizado,
                    atendimento?.ID,
                    situacaoDaVisita,
                    evento.Excluido,
                    UsuarioPodeEditarEventoOuAtendimentoUsecase.Executar(Sessao.sessao.ColaboradorId, evento),
                    evento.RecorrenciaId,
                    0);
            }
            catch (Exception exception)
            {
                DevLogGateway.LogarErro(exception, new Dictionary<string, string>
                {
                    { "Model", "Evento" },
                    { "ID", evento?.ID.ToString() ?? string.Empty }
                });

                // Gives the list an entry in place of the event that could not be mapped, after
                // the failure is logged.
                return ItemProgramadoAgendaViewState.CreatePlaceholder();
            }
        }

        public static async Task RealizarItemProgramadoAsync(int eventoId)
        {
            await AppTask.Run(() => AgendaService.RealizarEvento(eventoId));
        }

        public static async Task ExcluirItemProgramadoAsync(int eventoId)
        {
            await AppTask.Run(() => AgendaService.ExcluirEvento(eventoId));
        }

        public static async Task<bool> PossuiRegistroDeResultadoAtendimentoAsync(int atendimentoId)
        {
            // The result is the service's answer for this atendimento id, produced inside
            // AppTask.Run.
            return await AppTask.Run(() => AtendimentoService.PossuiRegistroDeResultadoAtendimento(atendimentoId));
        }
    }
}
