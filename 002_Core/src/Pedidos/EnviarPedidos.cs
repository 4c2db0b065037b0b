/*
 * Sends locally stored offline orders to the server. EnviarTodosPedidosOffline first runs
 * account-wide steps in order: connection check, multi-account sync, block check and model upload.
 * It then loads the generated offline orders and streams one result per order. A
 * FalhaAoEnviarPedidoException in the account-wide steps escapes and ends the stream before any
 * order is yielded. The same exception raised for a single order becomes that order's result, and
 * the loop goes on. EnviarPedido posts one order's JSON and, on success, applies the server's
 * number and id through the injected delegates, then updates the seller's flex balance.
 */
using Core.Clientes.Atendimentos;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao.Pedido;
using Core.Sincronizacao;
using Core.SaldoFlex.Usecases;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace Core.Pedidos
{
    /// <summary>
    /// Carries the StatusSincronizacao that EnviarTodosPedidosOffline turns into a per-order
    /// ResultadoSincronizacao.
    /// </summary>
    public class FalhaAoEnviarPedidoException : Exception
    {
        public StatusSincronizacao Status { get; }

        public FalhaAoEnviarPedidoException(StatusSincronizacao status, string mensagem) : base(mensagem)
        {
            Status = status;
        }
    }

    public class EnviarPedidos
    {
        public delegate Task<bool> PossuiConexaoComOServidorDelegate();
        public delegate void AtualizarNumeroPedidoRetornoOnlineDelegate(Pedido pedido, int numero, int onlineNumero, int onlineId);
        public delegate void TrocarIdDoPedidoOfflinePeloOnlineDelegate(int pedidoIdOffline, int pedidoIdOnline);

        private readonly AtualizarNumeroPedidoRetornoOnlineDelegate _atualizarNumeroPedidoRetornoOnline;
        private readonly TrocarIdDoPedidoOfflinePeloOnlineDelegate _trocarIdDoPedidoOfflinePeloOnline;
        private readonly PossuiConexaoComOServidorDelegate _possuiConexaoComOServidor;
        private readonly SincronizadorEnvio _sincronizadorEnvio;

        public EnviarPedidos(
            SincronizadorEnvio sincronizadorEnvio,
            PossuiConexaoComOServidorDelegate possuiConexaoComOServidor,
            AtualizarNumeroPedidoRetornoOnlineDelegate atualizarNumeroPedidoRetornoOnline,
            TrocarIdDoPedidoOfflinePeloOnlineDelegate trocarIdDoPedidoOfflinePeloOnline)
        {
            _sincronizadorEnvio = sincronizadorEnvio;
            _atualizarNumeroPedidoRetornoOnline = atualizarNumeroPedidoRetornoOnline;
            _possuiConexaoComOServidor = possuiConexaoComOServidor;
            _trocarIdDoPedidoOfflinePeloOnline = trocarIdDoPedidoOfflinePeloOnline;
        }

        #region Factory

        /// <summary>
        /// Builds the sender from the logged-in company's encoded credentials, so
        /// Sessao.sessao.EmpresaLogada must be set before calling.
        /// </summary>
        public static EnviarPedidos Make()
        {
            return new EnviarPedidos(
                new SincronizadorEnvio(
                    new SincronizadorGateway(),
                    Sessao.sessao.EmpresaLogada.EmailSenhaCodificado,
                    DevLogGateway.LogarErro
                ),
                PossuiConexaoComOServidor.Executar,
                new SincronizadorGateway().AtualizarNumeroPedidoRetornoOnline,
                AtendimentoService.TrocarIdDoPedidoOfflinePeloOnline
            );
        }

        /// <summary>
        /// Same wiring as above, but with a caller-supplied SincronizadorEnvio.
        /// </summary>
        public static EnviarPedidos Make(SincronizadorEnvio sincronizadorEnvio)
        {
            return new EnviarPedidos(
                sincronizadorEnvio,
                PossuiConexaoComOServidor.Executar,
                new SincronizadorGateway().AtualizarNumeroPedidoRetornoOnline,
                AtendimentoService.TrocarIdDoPedidoOfflinePeloOnline
            );
        }

        #endregion

        /// <summary>
        /// The search results are kept only where Gerado is set, and each is reloaded in full by
        /// ID. They are then sorted by TotalSaldoFlex ascending with null as 0, then by emission
        /// date, then by ID. Example: flex totals -5, null and 10 are sent in that order, because
        /// null is treated as 0.
        /// </summary>
        public static List<Pedido> ObterTodosPedidosOffline()
        {
            var pedidosCompletos =
                Pedido.Buscar(FiltroPedidos.Offline, string.Empty, 0)
                .Where(p => p.Gerado)
                .Select(p => MobileBD.bd.GetItem<Pedido>(p.ID))
                .OrderBy(p => p.TotalSaldoFlex ?? 0)
                .ThenBy(p => p.DataEmissao)
                .ThenBy(p => p.ID)
                .ToList();

            return pedidosCompletos;
        }

        /// <returns>tupla que contém o pedido enviado e o status do envio</returns>
        public async IAsyncEnumerable<(Pedido pedido, ResultadoSincronizacao resultado)> EnviarTodosPedidosOffline()
        {
            // Because this is an async iterator, nothing runs until the first MoveNextAsync, and
            // these failures surface there. Each step throws FalhaAoEnviarPedidoException, which
            // is not caught at this level.
            await ValidarConexaoComOServidor();
            await SincronizarMulticontas();
            await ValidarBloqueioDaConta();

            // Models are uploaded before the orders are read and sent.
            await AppTask.Run(EnviarModels);

            var pedidos = await AppTask.Run(ObterTodosPedidosOffline);

            foreach (var pedido in pedidos)
            {
                ResultadoSincronizacao resultado;

                try
                {
                    // Both validations throw FalhaAoEnviarPedidoException, which the catch below
                    // turns into this order's result, so the loop continues with the next order.
                    await AppTask.Run(
                        () =>
                        {
                           ValidarPedidoSemCondicaoDePagamento(pedido);
                           ValidarPedidoSemItens(pedido);
                        }
                    );

                    // The connection is checked again for every order, so a connection lost
                    // mid-loop gives an ErroConexao result for each remaining order instead of
                    // stopping the loop.
                    await ValidarConexaoComOServidor();

                    // Only FalhaAoEnviarPedidoException is caught here. Any other exception from
                    // EnviarPedido ends the enumeration.
                    resultado = await AppTask.Run(() => EnviarPedido(pedido.ID));
                }
                catch (FalhaAoEnviarPedidoException ex)
                {
                    resultado = new ResultadoSincronizacao(ex.Status, ex.Message);
                }

                // One tuple is yielded per order as soon as it is processed, so the consumer sees
                // progress order by order.
                yield return (pedido, resultado);
            }
        }

        /// <summary>
        /// Any non-null result from the header validator counts as a failure and is reported with
        /// the ErroConexao status.
        /// </summary>
        public static void ValidarPedidoSemCondicaoDePagamento(IPedido pedido)
        {
            var validacaoCondicaoPagamento = new ValidacaoCabecalhoPedido().ValidarGerarPedidoCondicaoDePagamento(pedido);
            if (validacaoCondicaoPagamento != null)
                throw new FalhaAoEnviarPedidoException(StatusSincronizacao.ErroConexao, "Informe a condição de pagamento.");
        }

        /// <summary>
        /// Throws when the order has no items, again with the ErroConexao status.
        /// </summary>
        public static void ValidarPedidoSemItens(Pedido pedido)
        {
            if (pedido.Itens.None())
                throw new FalhaAoEnviarPedidoException(StatusSincronizacao.ErroConexao, "Insira no mínimo 1 item no pedido antes de enviar.");
        }

        public async Task ValidarConexaoComOServidor()
        {
            if (!await _possuiConexaoComOServidor())
                throw new FalhaAoEnviarPedidoException(StatusSincronizacao.ErroConexao, "Por favor, verifique a conexão com a Internet.");
        }

        public async Task ValidarBloqueioDaConta()
        {
            // Any status other than Sucesso aborts with the status and message returned by the
            // sincronizador.
            var resultadoBloqueio = await _sincronizadorEnvio.VerificarBloqueio();
            if (resultadoBloqueio.Status != StatusSincronizacao.Sucesso)
                throw new FalhaAoEnviarPedidoException(resultadoBloqueio.Status, resultadoBloqueio.Mensagem);
        }

        public async Task SincronizarMulticontas()
        {
            // Any status other than Sucesso aborts the whole send with the status and message from
            // the sync.
            var resultado = await _sincronizadorEnvio.SincronizarMulticontas(3, false);
            if (resultado.Status != StatusSincronizacao.Sucesso)
                throw new FalhaAoEnviarPedidoException(resultado.Status, resultado.Mensagem);
        }

        public void EnviarModels()
        {
            // Runs synchronously; it is called through AppTask.Run from the iterator.
            var resultado = _sincronizadorEnvio.EnviarModels();
            if (resultado.Status != StatusSincronizacao.Sucesso)
                throw new FalhaAoEnviarPedidoException(resultado.Status, resultado.Mensagem);
        }

        /// <summary>
        /// The order is reloaded by id. An order that is already online returns success without a
        /// second request.
        /// </summary>
        public ResultadoSincronizacao EnviarPedido(int pedidoId)
        {
            var pedido = Pedido.BuscarPedidoPorID(pedidoId);

            if (pedido.IsOnline)
                return new ResultadoSincronizacao { Status = StatusSincronizacao.Sucesso, Mensagem = "O pedido foi enviado com sucesso." };

            var pedidoJson = GeradorDeJsonParaModelsDaSincronizacao.GerarJsonPedido(pedido);

            //Faz a requisição para geração do pedido online
            var resultadoEnvio = _sincronizadorEnvio.ExecutarMetodoServidor(ObterUrlDaApi.Executar() + "pedidos/", pedidoJson);
            // A failed result is returned as is, and the local order is left untouched.
            if (resultadoEnvio.Status != StatusSincronizacao.Sucesso)
                return resultadoEnvio;

            var retornoJson = resultadoEnvio.JsonRetorno;
            // The response's "numero" is passed as both the local and the online number, and "id"
            // as the online id.
            _atualizarNumeroPedidoRetornoOnline.Invoke(pedido, (int)retornoJson["numero"] , (int)retornoJson["numero"], (int)retornoJson["id"]);
            // The id swap runs after the number update, with the offline id still read from the
            // loaded order.
            _trocarIdDoPedidoOfflinePeloOnline.Invoke(pedido.ID, (int)retornoJson["id"]);

            // The flex balance update runs last, on the order instance loaded at the start of this
            // method.
            var atualizarSaldoFlexDoVendedor = AtualizarSaldoFlexDoVendedorAoEnviarPedidoParaOOnlineUseCaseFactory.Make();
            atualizarSaldoFlexDoVendedor.Executar(pedido);

            return new ResultadoSincronizacao { Status = StatusSincronizacao.Sucesso, Mensagem = "O pedido foi enviado com sucesso." };
        }
    }
}
