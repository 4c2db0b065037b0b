/*
 * Builds and saves the view state of the screen that records an atendimento's result, running the
 * service work inside AppTask.Run. ObterAsync with parameters picks one source in this order: the
 * cancellation-reason flow for a pedido, an existing atendimento id, a scheduled item's client,
 * and finally an event. New-record states carry AtendimentoId 0 together with the pedido or event
 * id that SalvarAsync later uses to decide how to create the atendimento. Saving loads the
 * existing atendimento or creates one from the pedido or the event. It skips the save entirely
 * when nothing was filled in during the cancellation flow.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.Usecases;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;

namespace Core.Agenda.UI
{
    public static class EdicaoResultadoAtendimentoController
    {
        public static async Task<EdicaoResultadoAtendimentoViewState> ObterAsync(int atendimentoId)
        {
            return await AppTask.Run(() =>
            {
                var atendimento = AtendimentoService.ObterAtendimento(atendimentoId);

                if (atendimento == null)
                    return EdicaoResultadoAtendimentoViewState.CreatePlaceholder();

                return ConverterParaViewState(atendimento);
            });
        }

        public static async Task<EdicaoResultadoAtendimentoViewState> ObterAsync(EdicaoResultadoAtendimentoParametros parametros)
        {
            return await AppTask.Run(async () =>
            {
                // The cancellation flow takes precedence over every other parameter; if an
                // atendimento is already found for the pedido, it is edited instead of creating
                // another.
                if (EhFluxoDeRegistrarMotivoDoCancelamento(parametros))
                {
                    var atendimento = AtendimentoService.ObterAtendimentoPorPedido(parametros.PedidoId);
                    if (atendimento == null)
                        return CriarViewStateParaCadastroUsandoPedido(parametros.PedidoId);
                    else
                        return ConverterParaViewState(atendimento);
                }

                // Reuses the single-id overload, which returns the placeholder when the id is not
                // found.
                if (parametros.AtendimentoId > 0)
                    return await ObterAsync(parametros.AtendimentoId);

                // A scheduled item yields a new state whose pedido and event ids are both 0, with
                // only the client's name filled in.
                if (parametros.ItemProgramado != null)
                    return CriarViewStateParaCadastroUsandoCliente(parametros.ItemProgramado.Sumario.IdDoCliente);

                return CriarViewStateParaCadastroUsandoEvento(parametros.EventoId);
            });
        }

        private static EdicaoResultadoAtendimentoViewState CriarViewStateParaCadastroUsandoPedido(int pedidoId)
        {
            var pedido = PedidoService.ObterPedido(pedidoId);
            // The client is looked up through the pedido's ClienteID; PedidoId is kept in the
            // state so SalvarAsync creates the atendimento from the pedido.
            var cliente = ClienteService.ObterCliente(pedido.ClienteID);

            return new EdicaoResultadoAtendimentoViewState
            (
                0,
                cliente.Nome ?? string.Empty,
                null,
                string.Empty,
                ObterResultadosAtendimentoComOResultadoSelecionado(),
                pedidoId
            );
        }

        private static EdicaoResultadoAtendimentoViewState CriarViewStateParaCadastroUsandoEvento(int eventoId)
        {
            var evento = AgendaService.ObterEvento(eventoId);
            // An event without a client uses id 0, and a client that is not found gives an empty
            // name.
            var cliente = ClienteService.ObterCliente(evento.ClienteId ?? 0);

            return new EdicaoResultadoAtendimentoViewState
            (
                0,
                cliente?.Nome ?? string.Empty,
                null,
                string.Empty,
                ObterResultadosAtendimentoComOResultadoSelecionado(),
                0,
                eventoId
            );
        }

        private static EdicaoResultadoAtendimentoViewState CriarViewStateParaCadastroUsandoCliente(int? clienteId)
        {
            var cliente = ClienteService.ObterCliente(clienteId ?? 0);

            return new EdicaoResultadoAtendimentoViewState
            (
                0,
                cliente?.Nome ?? string.Empty,
                null,
                string.Empty,
                ObterResultadosAtendimentoComOResultadoSelecionado(),
                0,
                0
            );
        }

        private static bool EhFluxoDeRegistrarMotivoDoCancelamento(EdicaoResultadoAtendimentoParametros parametros) =>
            parametros.EhFluxoDeRegistrarMotivoDoCancelamento && parametros.PedidoId != 0;

        /// <summary>
        /// Converts a stored atendimento; the result list always includes its current result, even
        /// if ObterResultados does not return it.
        /// </summary>
        private static EdicaoResultadoAtendimentoViewState ConverterParaViewState(Atendimento atendimento)
        {
            var cliente = ClienteService.ObterCliente(atendimento.ClienteId);
            var resultado = ObterResultadoAtendimento(atendimento);

            return new EdicaoResultadoAtendimentoViewState
            (
                atendimento.ID,
                cliente?.Nome ?? string.Empty,
                resultado,
                atendimento.Descricao,
                ObterResultadosAtendimentoComOResultadoSelecionado(resultado)
            );
        }

        private static ResultadoAtendimentoViewState ConverterParaViewState(ResultadoAtendimento resultadoAtendimento) =>
            new ResultadoAtendimentoViewState(resultadoAtendimento.ID, resultadoAtendimento.Nome);

        private static ResultadoAtendimentoViewState ObterResultadoAtendimento(Atendimento atendimento)
        {
            // GetValueOrDefault maps both a null and a 0 ResultadoId to no result.
            if (atendimento.ResultadoId.GetValueOrDefault() == 0)
                return null;

            var resultadoAtendimento = AtendimentoService.ObterResultado(atendimento.ResultadoId);

            if (resultadoAtendimento == null)
                return new ResultadoAtendimentoViewState(atendimento.ResultadoId.Value, string.Empty);

            return ConverterParaViewState(resultadoAtendimento);
        }

        /// <summary>
        /// Example: if ObterResultados returns ids 1, 2 and 3, a selected id 2 leaves the list as
        /// it is, while a selected id 7 is appended as a fourth item. Without a selection the plain
        /// list is returned.
        /// </summary>
        internal static List<ResultadoAtendimentoViewState> ObterResultadosAtendimentoComOResultadoSelecionado(ResultadoAtendimentoViewState resultadoSelecionado = null)
        {
            var resultados = AtendimentoService.ObterResultados()
                .Select(ConverterParaViewState)
                .ToList();

            if (resultadoSelecionado == null)
                return resultados;

            if (resultados.Exists(r => r.Id == resultadoSelecionado.Id))
                return resultados;

            resultados.Add(resultadoSelecionado);

            return resultados;
        }

        public static async Task SalvarAsync(EdicaoResultadoAtendimentoViewState viewState, bool ehFluxoDeRegistrarMotivoDoCancelamento = false)
        {
            await AppTask.Run(() =>
            {
                var atendimento = ObterAtendimentoParaSalvar(viewState, ehFluxoDeRegistrarMotivoDoCancelamento);

                // Null means there is nothing to save, which happens for an empty form in the
                // cancellation flow or when no atendimento is returned.
                if (atendimento == null)
                    return;

                atendimento.Descricao = viewState.Detalhes;
                // A cleared result stores a null ResultadoId.
                atendimento.ResultadoId = viewState.Resultado?.Id;

                AtendimentoService.Salvar(atendimento);
            });
        }

        private static Atendimento ObterAtendimentoParaSalvar(EdicaoResultadoAtendimentoViewState viewState, bool ehFluxoDeRegistrarMotivoDoCancelamento)
        {
            if (EhEdicao(viewState))
                return AtendimentoService.ObterAtendimento(viewState.AtendimentoId);

            // In the cancellation flow an empty form, with blank details and no result, creates no
            // atendimento at all.
            if (UsuarioNaoPreencheuNada(viewState) & ehFluxoDeRegistrarMotivoDoCancelamento)
                return null;

            return ObterAtendimentoParaCadastro(viewState);
        }

        private static bool UsuarioNaoPreencheuNada(EdicaoResultadoAtendimentoViewState viewState) =>
            string.IsNullOrWhiteSpace(viewState.Detalhes) && viewState.Resultado == null;

        private static Atendimento ObterAtendimentoParaCadastro(EdicaoResultadoAtendimentoViewState viewState)
        {
            // A positive PedidoId chooses the pedido path; otherwise the event id is used,
            // including 0 for states built from a scheduled item.
            if (viewState.PedidoId > 0)
                return ObterAtendimentoParaCadastroUsandoPedido(viewState.PedidoId);

            return ObterAtendimentoParaCadastroUsandoEvento(viewState.EventoId);
        }

        private static Atendimento ObterAtendimentoParaCadastroUsandoPedido(int pedidoId)
        {
            var pedido = PedidoService.ObterPedido(pedidoId);

            var atendimento = CriarAtendimentoUsecase.Executar
            (
                Sessao.sessao.EmpresaLogada.ID,
                pedido?.CriadorID ?? 0,
                pedido?.ClienteID ?? 0,
                TiposDeEventoEnum.Outros,
                null);

            // The new atendimento is linked to the pedido by its ID right after creation.
            AtendimentoService.VincularPedido(atendimento.ID, pedidoId);

            return atendimento;
        }

        private static Atendimento ObterAtendimentoParaCadastroUsandoEvento(int eventoId)
        {
            // RealizarEvento runs first and the atendimento is then looked up by event id; that
            // record, or null, is what SalvarAsync fills in.
            AgendaService.RealizarEvento(eventoId);
            return AtendimentoService.ObterAtendimentoPorEvento(eventoId);
        }

        private static bool EhEdicao(EdicaoResultadoAtendimentoViewState viewState) => viewState.AtendimentoId > 0;
    }
}
