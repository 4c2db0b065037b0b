/*
 * Drives the order list screen. It counts unsent orders on a background task, publishes the count
 * through an event, and shows the send-all button only on the not-sent tab when concluded orders
 * exist. It also sends all offline orders with progress and result dialogs, and it routes the user
 * either to client selection or straight to order editing. Dispose cancels the shared token, which
 * stops any pending recount and clears two event subscriptions.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Core.Clientes.Atendimentos;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos.UI;
using Core.Sincronizacao;

namespace Core.Pedidos
{
    [Obsolete("Utilizar Core/Pedidos/ListagemPedidos/ListagemPedidosViewModel")]
    public class ListagemDePedidoViewModel : IDisposable
    {
        /// <summary>
        /// Backing fields for the navigation requests; the setters below raise their events only
        /// when given true.
        /// </summary>
        private bool _navegarParaEdicaoPedidoArgumento = false;
        private bool _navegarParaListagemDeClientesArgumento = false;
        private bool _visibilidadeDoBotaoDeEnviarTodosOsPedidos;
        /// <summary>
        /// The count of concluded orders from the last recount; it decides the send-all button
        /// visibility.
        /// </summary>
        private int _quantidadeDePedidosDoBotaoEnviarTodos;
        private AbaSelecionadaEnum _abaSelecionada;

        public event Action NavegarParaEdicaoPedido;

        public event Action NavegarParaListagemDeClientes;

        public event EventHandler QuantidadeDePedidosNaoEnviadosAtualizada;

        public event Action<bool> VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado;

        public enum AbaSelecionadaEnum
        {
            TodosOsPedidos,
            NaoEnviados
        }

        public int QuantidadeDePedidosNaoEnviados { get; set; }

        public bool NavegarParaEdicaoPedidoArgumento
        {
            get => _navegarParaEdicaoPedidoArgumento;
            // Every assignment of true raises NavegarParaEdicaoPedido again, even if the value was
            // already true; assigning false raises nothing.
            set
            {
                _navegarParaEdicaoPedidoArgumento = value;
                if (_navegarParaEdicaoPedidoArgumento) NavegarParaEdicaoPedido?.Invoke();
            }
        }

        public bool NavegarParaListagemDeClientesArgumento
        {
            get => _navegarParaListagemDeClientesArgumento;
            // Follows the same rule as NavegarParaEdicaoPedidoArgumento: only true raises the
            // event.
            set
            {
                _navegarParaListagemDeClientesArgumento = value;
                if (_navegarParaListagemDeClientesArgumento) NavegarParaListagemDeClientes?.Invoke();
            }
        }

        /// <summary>
        /// Always true, so the flag checks below never hide the button or zero the count by
        /// themselves.
        /// </summary>
        public bool FeatureFlagEnviarTodosOsPedidos => true;
        
        public bool VisibilidadeDoBotaoDeEnviarTodosOsPedidos
        {
            get => _visibilidadeDoBotaoDeEnviarTodosOsPedidos && FeatureFlagEnviarTodosOsPedidos;
            // Raises the event on every assignment, even when the value is unchanged, and passes
            // the raw value rather than the combined getter result.
            set
            {
                _visibilidadeDoBotaoDeEnviarTodosOsPedidos = value;
                VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado?.Invoke(value);
            }
        }

        /// <summary>
        /// Cancels _viewModelToken, which RecalcularEAtualizarQuantidadesAsync passes to
        /// AppTask.Run. The navigation events keep their subscribers.
        /// </summary>
        public void Dispose()
        {
            QuantidadeDePedidosNaoEnviadosAtualizada = null;
            VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado = null;
            _viewModelToken.Cancel();
        }

        private readonly CancellationTokenSource _viewModelToken = new CancellationTokenSource();

        public async Task NotificarQueTelaDeListagemDePedidoApareceu()
        {
            try
            {
                await RecalcularEAtualizarQuantidadesAsync();
            }
            catch (OperationCanceledException)
            {
                
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(new Exception("Erro no método NotificarQueTelaDeListagemDePedidoApareceu", e));
            }
        }

        private async Task RecalcularEAtualizarQuantidadesAsync()
        {
            // The counting runs through AppTask.Run; the fields and event below are only touched
            // after it completes.
            var (quantidadeDePedidosNaoEnviados, quantidadeDePedidosDoBotaoEnviarTodos) =
                await AppTask.Run(RecalcularQuantidades, cancellationToken: _viewModelToken.Token);

            // Stored before the event is raised, so handlers that read
            // QuantidadeDePedidosNaoEnviados see the new value.
            QuantidadeDePedidosNaoEnviados = quantidadeDePedidosNaoEnviados;
            _quantidadeDePedidosDoBotaoEnviarTodos = quantidadeDePedidosDoBotaoEnviarTodos;
            
            QuantidadeDePedidosNaoEnviadosAtualizada?.Invoke(this, EventArgs.Empty);
            
            AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos();
        }

        public void NotificarQueUsuarioQuerIniciarUmPedido()
        {
            // Users with check-in/check-out access pick a client first; everyone else opens order
            // editing directly.
            if (DeveNavegarPeloNovoFluxoDeCriarPedido())
            {
                NavegarParaListagemDeClientesArgumento = true;
                return;
            }
            NavegarParaEdicaoPedidoArgumento = true;
        }

        public void NotificarTodosOsPedidosClicado()
        {
            _abaSelecionada = AbaSelecionadaEnum.TodosOsPedidos;
            
            AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos();
        }

        public void NotificarNaoEnviadosClicado()
        {
            _abaSelecionada = AbaSelecionadaEnum.NaoEnviados;
            
            AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos();
        }

        private static bool DeveNavegarPeloNovoFluxoDeCriarPedido()
        {
            return AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut();
        }

        private void AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos()
        {
            if (!FeatureFlagEnviarTodosOsPedidos)
            {
                VisibilidadeDoBotaoDeEnviarTodosOsPedidos = false;
                return;
            }
            
            VisibilidadeDoBotaoDeEnviarTodosOsPedidos = _quantidadeDePedidosDoBotaoEnviarTodos > 0 && _abaSelecionada == AbaSelecionadaEnum.NaoEnviados;
        }

        /// <summary>
        /// Runs synchronously on the caller's thread. The two numbers differ: the not-sent count
        /// calls ObterQuantidade with a null status, while the button count keeps only Concluido
        /// orders.
        /// </summary>
        public (int quantidadeDePedidosNaoEnviados, int quantidadeDePedidosDoBotaoEnviarTodos) RecalcularQuantidades()
        {
            var obterQuantidadeNaoSincronizados = new Func<int>(ObterQuantidadeDePedidosOfflineUsecaseFactory.Make().Executar);
            var obterQuantidadeDePedidosDoBotaoEnviarTodos = new Func<int>(() =>
                FeatureFlagEnviarTodosOsPedidos ? Pedido.ObterQuantidade(string.Empty, StatusDoPedido.Concluido) : 0);
            
            var quantidadeDePedidosNaoEnviados = obterQuantidadeNaoSincronizados();
            var quantidadeDePedidosDoBotaoEnviarTodos = obterQuantidadeDePedidosDoBotaoEnviarTodos();

            return (quantidadeDePedidosNaoEnviados, quantidadeDePedidosDoBotaoEnviarTodos);
        }

        public async Task EnviarTodosPedidosOfflineAsync(
            EnviarTodosPedidosOfflinePresenter presenter,
            INavegarParaTelaDeLoginPresenter loginPresenter)
        {
            var enviarPedidos = EnviarPedidos.Make();

            try
            {
                // The count is taken before sending and later becomes the denominator for progress
                // and for the all-sent comparison.
                var quantidadeDePedidosOffline = await AppTask.Run(
                    () => Pedido.ObterQuantidade(string.Empty, StatusDoPedido.Concluido));

                // With nothing to send, the method returns before any confirmation or dialog is
                // shown.
                if (quantidadeDePedidosOffline == 0)
                    return;

                var confirmou = await presenter.ConfirmarSincronizacaoAsync(quantidadeDePedidosOffline);

                if (!confirmou)
                    return;

                var totalPedidosEnviados = 0;
                var totalPedidosComFalha = 0;
                var enviandoPedido = 0;

                presenter.IniciarDialogProgresso();

                // A fixed pause after opening the progress dialog and before the first send.
                await Task.Delay(500);

                // Each yielded value stands for one order; Item2 holds its sync result. Only
                // Sucesso counts as sent, and every other status counts as a failure.
                await foreach (var valor in enviarPedidos.EnviarTodosPedidosOffline())
                {
                    enviandoPedido++;
                    presenter.AtualizarProgressoFinalDialog(enviandoPedido, quantidadeDePedidosOffline);

                    if (valor.Item2.Status == StatusSincronizacao.Sucesso)
                        totalPedidosEnviados++;
                    else
                        totalPedidosComFalha++;
                }

                await presenter.FecharDialogProgressoAsync();
                await Task.Delay(750);

                // Refreshes the counts and button visibility before the result dialogs appear.
                await RecalcularEAtualizarQuantidadesAsync();

                // Example: 5 counted, 5 sent shows the rating prompt; 0 sent shows the not-sent
                // dialog with the failure count; 3 sent and 2 failed shows the partial dialog with
                // (2, 3).
                if (quantidadeDePedidosOffline == totalPedidosEnviados)
                {
                    presenter.MostrarAvaliador();
                    return;
                }

                if (totalPedidosEnviados == 0)
                {
                    await presenter.ApresentarPedidosOfflineNaoEnviadosAsync(totalPedidosComFalha);
                    return;
                }

                await presenter.ApresentarPedidosOfflineParcialmenteEnviadosAsync(totalPedidosComFalha,
                    totalPedidosEnviados);
            }
            catch (FalhaAoEnviarPedidoException e)
            {
                // The progress dialog is closed before any login or error screen appears.
                await presenter.FecharDialogProgressoAsync();
                
                // Login-related statuses go to the login presenter; all other statuses show the
                // exception through the send presenter.
                switch (e.Status)
                {
                    case StatusSincronizacao.ErroLogin:
                        loginPresenter.SolicitarAtualizacaoDaSenha();
                        break;

                    case StatusSincronizacao.PerdeuAcesso:
                        loginPresenter.InformarPerdaDeAcesso();
                        break;

                    case StatusSincronizacao.ColaboradorBloqueado:
                        loginPresenter.InformarColaboradorBloqueado(e.Message);
                        break;

                    default:
                        await presenter.ApresentarFalhaAoEnviarPedidoExceptionAsync(e);
                        break;
                }
            }
            catch (Exception e)
            {
                DevLogGateway.LogarErro(e);
                await presenter.ApresentarFalhaGenericaAsync();
            }
        }
    }
}
