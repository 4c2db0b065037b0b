/*
 * Holds the order listing screen's state. BuscarRegistrosAsync loads a first page of up to 50
 * orders, either for ClienteId or by Filtro and Pesquisa, and PaginacaoViewModel calls
 * PaginarPedidosAsync to append pages after the last loaded order. Each Pedido becomes a PedidoUi
 * through CriarPedidoUiAsync, which runs the profitability use case and then reads the shared
 * presenter. Both paths fill the shared Pedidos list and then raise PedidosAtualizado, while
 * _listagemToken lets a newer search drop older work. It also counts unsent orders, drives the
 * send-all button per tab, and sends offline orders behind a progress dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Clientes.Atendimentos;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos.HistoricosDeStatus;
using Core.Pedidos.Rentabilidade;
using Core.Pedidos.UI;
using Core.Sincronizacao;


namespace Core.Pedidos.ListagemPedidos
{
    public class ListagemPedidosViewModel : IDisposable
    {
        /// <summary>
        /// Row count requested from each query, and the divisor used for the pagination log event.
        /// </summary>
        private const int NumeroDeItensPorPagina = 50;
        private const int LimiteParaCarregarMaisItens = 20;
        private readonly ObterRentabilidadeDoPedidoUsecase _obterRentabilidadeDoPedidoUsecase;
        /// <summary>
        /// This is the same instance given to the profitability use case in the constructor.
        /// CriarPedidoUiAsync reads Rentabilidade and Visivel right after each ExecutarAsync, so
        /// those values belong to the most recent run.
        /// </summary>
        private readonly VisibilidadeRentabilidadePedidoPresenter _visibilidadeRentabilidadePresenter = new VisibilidadeRentabilidadePedidoPresenter();
        private readonly HistoricoStatusPedidoGatewaySQLite _historicoStatusPedidoGatewaySQLite = new HistoricoStatusPedidoGatewaySQLite();
        private bool _navegarParaEdicaoPedidoArgumento;
        private bool _navegarParaListagemDeClientesArgumento;
        /// <summary>
        /// Used only for the count recalculation in RecalcularEAtualizarQuantidadesAsync, and
        /// cancelled by Dispose.
        /// </summary>
        private readonly CancellationTokenSource _viewModelToken = new CancellationTokenSource();
        /// <summary>
        /// Replaced by every search, which cancels the search or page still running, and again when a
        /// search finishes, so a page begun on the old list is dropped.
        /// </summary>
        private CancellationTokenSource _listagemToken = new CancellationTokenSource();
        private bool _visibilidadeDoBotaoDeEnviarTodosOsPedidos;
        private int _quantidadeDePedidosDoBotaoEnviarTodos;
        private ListagemPedidosViewModel.AbaSelecionadaEnum _abaSelecionada = ListagemPedidosViewModel.AbaSelecionadaEnum.TodosOsPedidos;
        private readonly PaginacaoViewModel<PedidoUi> _paginacao = new PaginacaoViewModel<PedidoUi>(LimiteParaCarregarMaisItens);

        public List<PedidoUi> Pedidos { get; } = new List<PedidoUi>();

        public bool NavegarParaEdicaoPedidoArgumento
        {
            get => _navegarParaEdicaoPedidoArgumento;
            // Only a true assignment raises NavegarParaEdicaoPedido, and it does so every time,
            // even when the value was already true. Assigning false just stores the value.
            set
            {
                _navegarParaEdicaoPedidoArgumento = value;
                if (!_navegarParaEdicaoPedidoArgumento) return;
                NavegarParaEdicaoPedido?.Invoke();
            }
        }

        public bool NavegarParaListagemDeClientesArgumento
        {
            get => _navegarParaListagemDeClientesArgumento;
            set
            {
                _navegarParaListagemDeClientesArgumento = value;
                if (!_navegarParaListagemDeClientesArgumento) return;
                NavegarParaListagemDeClientes?.Invoke();
            }
        }

        public event Action NavegarParaEdicaoPedido;
        public event Action NavegarParaListagemDeClientes;
        public event EventHandler QuantidadeDePedidosNaoEnviadosAtualizada;
        public event Action<bool> VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado;

        public AbaSelecionadaEnum AbaSelecionada => _abaSelecionada;
        public string Pesquisa { get; set; } = string.Empty;
        public int QuantidadeDePedidosNaoEnviados { get; set; }
        /// <summary>
        /// Constant true, so the getter below reduces to the backing field.
        /// </summary>
        public bool FeatureFlagEnviarTodosOsPedidos => true;

        public ListagemPedidosViewModel()
        {
            _obterRentabilidadeDoPedidoUsecase = ObterRentabilidadeDoPedidoUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID, _visibilidadeRentabilidadePresenter);
            // Lets the paginator request the next page through this view model.
            _paginacao.PaginarAsync = PaginarPedidosAsync;
        }

        public bool VisibilidadeDoBotaoDeEnviarTodosOsPedidos
        {
            get => _visibilidadeDoBotaoDeEnviarTodosOsPedidos && FeatureFlagEnviarTodosOsPedidos;
            set
            {
                _visibilidadeDoBotaoDeEnviarTodosOsPedidos = value;
                // Raised on every assignment, even when the value does not change.
                VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado?.Invoke(value);
            }
        }

        public FiltroPedidos Filtro { get; set; }
        public bool ChegouNoFimDaPagina => _paginacao.ChegouNoFimDaPagina;
        public event Action<List<PedidoUi>> PedidosAtualizado;
        public int? ClienteId { get; set; }

        /// <summary>
        /// Only this one event's subscribers are cleared. Cancelling _viewModelToken affects only
        /// the count recalculation, not a listing in progress.
        /// </summary>
        public void Dispose()
        {
            VisibilidadeDoBotaoDeEnviarTodosOsPedidosAlterado = null;
            _viewModelToken.Cancel();
        }

        public async Task RecarregarTela()
        {
            try
            {
                // The list is reloaded before the counts. A cancellation is swallowed silently,
                // and any other error is logged but not rethrown.
                await RecarregarListagemAsync();
                await RecalcularEAtualizarQuantidadesAsync();
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(new Exception("Erro no método RecarregarTela", ex));
            }
        }

        public async Task RecalcularEAtualizarQuantidadesAsync()
        {
            // The stored send-all count must be updated before
            // AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos runs, because that method reads
            // it.
            var (quantidadeNaoEnviados, quantidadeParaBotaoTodos) = await AppTask.Run(RecalcularQuantidades, _viewModelToken.Token);
            QuantidadeDePedidosNaoEnviados = quantidadeNaoEnviados;
            _quantidadeDePedidosDoBotaoEnviarTodos = quantidadeParaBotaoTodos;
            QuantidadeDePedidosNaoEnviadosAtualizada?.Invoke(this, EventArgs.Empty);
            AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos();
        }

        public void NotificarQueUsuarioQuerIniciarUmPedido()
        {
            // Users with check-in/check-out access start from the client list, and everyone else
            // goes straight to order editing.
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

        private static bool DeveNavegarPeloNovoFluxoDeCriarPedido() =>
            AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut();

        private void AtualizarVisibilidadeDoBotaoDeEnviarTodosOsPedidos()
        {
            if (!FeatureFlagEnviarTodosOsPedidos)
            {
                VisibilidadeDoBotaoDeEnviarTodosOsPedidos = false;
                return;
            }

            // Example: three concluded orders with the all-orders tab selected gives false, and
            // switching to the unsent tab gives true.
            VisibilidadeDoBotaoDeEnviarTodosOsPedidos = _quantidadeDePedidosDoBotaoEnviarTodos > 0 && _abaSelecionada == AbaSelecionadaEnum.NaoEnviados;
        }

        private (int quantidadeNaoEnviados, int quantidadeParaBotaoTodos) RecalcularQuantidades()
        {
            var quantidadeNaoEnviados = ObterQuantidadeDePedidosOfflineUsecaseFactory.Make().Executar();
            // Counts orders with status Concluido and an empty search. The same query sizes the
            // bulk send below.
            var quantidadeParaBotaoTodos = FeatureFlagEnviarTodosOsPedidos ? Pedido.ObterQuantidade(string.Empty, StatusDoPedido.Concluido) : 0;
            return (quantidadeNaoEnviados, quantidadeParaBotaoTodos);
        }

        public async Task EnviarTodosPedidosOfflineAsync(EnviarTodosPedidosOfflinePresenter presenter, INavegarParaTelaDeLoginPresenter loginPresenter)
        {
            var enviarPedidos = EnviarPedidos.Make();
            var dialogDeProgressoAberto = false;

            try
            {
                // This count is taken once, before sending. It sets the progress total and the
                // all-sent test below.
                var quantidadeDePedidosOffline = await AppTask.Run(() => Pedido.ObterQuantidade(string.Empty, StatusDoPedido.Concluido));
                if (quantidadeDePedidosOffline == 0) return;
                // A user who declines confirmation leaves with no dialog opened and nothing sent.
                if (!await presenter.ConfirmarSincronizacaoAsync(quantidadeDePedidosOffline)) return;

                var totalPedidosEnviados = 0;
                var totalPedidosComFalha = 0;
                var enviandoPedido = 0;

                presenter.IniciarDialogProgresso();
                // The flag tells the generic catch whether there is a dialog to close.
                dialogDeProgressoAberto = true;
                await Task.Delay(500);

                // Results arrive one order at a time, so progress updates as each send finishes.
                await foreach (var (pedido, resultado) in enviarPedidos.EnviarTodosPedidosOffline())
                {
                    // Example: with 5 orders, the third result shows 3 of 5.
                    presenter.AtualizarProgressoFinalDialog(++enviandoPedido, quantidadeDePedidosOffline);

                    if (resultado.Status == StatusSincronizacao.Sucesso)
                        totalPedidosEnviados++;
                    else
                        totalPedidosComFalha++;
                }

                await presenter.FecharDialogProgressoAsync();
                dialogDeProgressoAberto = false;
                await Task.Delay(750);

                // Runs after the dialog closes, so the list and counts reflect the orders that
                // were sent.
                await RecarregarTela();

                // Compares against the count read before sending. Example: 5 expected with 3 sent
                // and 2 failed shows the partial message with (2, 3). If all 5 are sent, the
                // rating prompt appears instead.
                if (quantidadeDePedidosOffline == totalPedidosEnviados)
                {
                    presenter.MostrarAvaliador();
                    return;
                }

                if (totalPedidosEnviados == 0)
                {
                    await presenter.ApresentarPedidosOfflineNaoEnviadosAsync(totalPedidosComFalha);
                }
                else
                {
                    await presenter.ApresentarPedidosOfflineParcialmenteEnviadosAsync(totalPedidosComFalha, totalPedidosEnviados);
                }
            }
            catch (FalhaAoEnviarPedidoException e)
            {
                await presenter.FecharDialogProgressoAsync();

                // Login, lost-access and blocked-collaborator statuses are sent to the login
                // presenter. Any other status is shown as a send failure.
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
            catch (Exception ex)
            {
                DevLogGateway.LogarErro(ex);
                if (dialogDeProgressoAberto) await presenter.FecharDialogProgressoAsync();
                await presenter.ApresentarFalhaGenericaAsync();
            }
        }

        public async Task PaginarPedidosAsync()
        {
            // Does nothing when no first page is loaded. PedidosAtualizado is still raised
            // afterwards.
            await AppTask.Run(async () =>
            {
                if (Pedidos.None()) return;

                // The token is read once at the start. When a search renews _listagemToken, this
                // page sees cancellation and is dropped.
                var token = _listagemToken.Token;
                var pedidosUi = new List<PedidoUi>();
                // The next page is found after the last loaded order: its emission date, the last
                // offline ID and the last online Numero. A missing side falls back to
                // int.MaxValue.
                var betweenFirst = Pedidos.Last().DataEmissao;
                var maxIdOffline = int.MaxValue;

                var offlineLast = Pedidos.LastOrDefault(x => x.IsOnline == false);
                // PedidoUi is a value type, so no match yields default(PedidoUi) rather than null.
                if (!offlineLast.Equals(default(PedidoUi))) maxIdOffline = offlineLast.ID;

                var betweenLast = int.MaxValue;
                var onlineLast = Pedidos.LastOrDefault(x => x.IsOnline);
                if (!onlineLast.Equals(default(PedidoUi))) betweenLast = onlineLast.Numero;

                if (token.IsCancellationRequested) return;
                var pedidos = Pedido.BuscarProximaPagina(Filtro, Pesquisa, NumeroDeItensPorPagina, betweenFirst, maxIdOffline, betweenLast, ClienteId).ToList();

                foreach (var pedido in pedidos)
                {
                    if (token.IsCancellationRequested) break;
                    // The first new item compares its date with the last item already in the list,
                    // so a date group that spans pages gets no second header.
                    var ultimoPedido = pedidosUi.Any() ? pedidosUi.Last() : Pedidos.Last();
                    var pedidoUi = await CriarPedidoUiAsync(pedido, ultimoPedido);
                    pedidosUi.Add(pedidoUi);
                }

                if (token.IsCancellationRequested) return;
                // The end-of-list check looks only at this page's count. Example: 50 rows leave
                // the flag unchanged, and 12 rows set it.
                AvaliarSeChegouNoFimDaPagina(pedidosUi);
                AdicionarPedidos(pedidosUi);
            });

            PedidosAtualizado?.Invoke(Pedidos);
        }

        private void AdicionarPedidos(List<PedidoUi> pedidosUi)
        {
            Pedidos.AddRange(pedidosUi);
            // The paginator gets the same list instance that was just extended.
            _paginacao.Dados = Pedidos;
            RegistrarEventoSeTotalDePedidosForDivisivelPeloNumeroDeItensPorPagina();
        }

        private void RegistrarEventoSeTotalDePedidosForDivisivelPeloNumeroDeItensPorPagina()
        {
            var totalDePedidos = Pedidos.Count;
            // Example: 100 loaded orders log the event, and 120 do not.
            if (totalDePedidos > 0 && totalDePedidos % NumeroDeItensPorPagina == 0)
            {
                DevLogGateway.LogarEvento("Paginação dos pedidos", new Dictionary<string, string>
                {
                    { "Quantidade carregada", totalDePedidos.ToString() }
                });
            }
        }

        private async Task BuscarRegistrosAsync(string pesquisa)
        {
            // Taking a fresh token cancels any search or page still running from before.
            var token = ObterTokenDeCancelamentoDaListagem();
            await AppTask.Run(async () =>
            {
                // This is the only place the end flag returns to false. After that,
                // AvaliarSeChegouNoFimDaPagina can only set it to true.
                _paginacao.ChegouNoFimDaPagina = false;
                Pesquisa = pesquisa;

                var pedidosUi = new List<PedidoUi>();

                if (token.IsCancellationRequested) return;
                // With ClienteId set, Filtro and the search text are not passed to the query.
                var pedidos = ClienteId.HasValue
                    ? Pedido.BuscarPedidosDoCliente(ClienteId.Value, NumeroDeItensPorPagina).ToList()
                    : Pedido.BuscarV2(Filtro, pesquisa, NumeroDeItensPorPagina).ToList();

                foreach (var pedido in pedidos)
                {
                    if (token.IsCancellationRequested) break;
                    // The first item gets no previous item, so it always carries a header.
                    var ultimoPedidoDaLista = pedidosUi.Any() ? pedidosUi.Last() : default(PedidoUi?);
                    var pedidoUi = await CriarPedidoUiAsync(pedido, ultimoPedidoDaLista);

                    pedidosUi.Add(pedidoUi);
                }

                if (token.IsCancellationRequested) return;
                AvaliarSeChegouNoFimDaPagina(pedidosUi);
                // The whole list is replaced only after the new page is built, so a cancelled
                // search leaves the old list intact.
                if (Pedidos.Any()) Pedidos.Clear();
                AdicionarPedidos(pedidosUi);
                ObterTokenDeCancelamentoDaListagem();
            }, token);

            PedidosAtualizado?.Invoke(Pedidos);
        }

        public async Task RecarregarListagemAsync()
        {
            await BuscarRegistrosAsync(Pesquisa);
        }

        private void AvaliarSeChegouNoFimDaPagina(List<PedidoUi> pedidosUi)
        {
            if (pedidosUi.None()) _paginacao.ChegouNoFimDaPagina = true;
            if (pedidosUi.Count < NumeroDeItensPorPagina) _paginacao.ChegouNoFimDaPagina = true;
        }

        /// <summary>
        /// The current source is cancelled through CancellationTokenSourceRenovar before being
        /// replaced, so work holding the old token sees cancellation.
        /// </summary>
        private CancellationToken ObterTokenDeCancelamentoDaListagem()
        {
            CancellationTokenSourceRenovar.CancelarTokenDeCancelamento(_listagemToken);
            _listagemToken = new CancellationTokenSource();
            return _listagemToken.Token;
        }

        private async Task<PedidoUi> CriarPedidoUiAsync(Pedido pedido, PedidoUi? ultimoPedidoDaLista)
        {
            // Must finish before the presenter's Rentabilidade and Visivel are read in the
            // constructor arguments below.
            await _obterRentabilidadeDoPedidoUsecase.ExecutarAsync(pedido);

            var (moeda, valor) = ObterModedaEValor(pedido);

            // The creation date falls back to the emission date, and missing client names become
            // empty strings. The flag passed for the session company is the inverse of
            // IsIndustria.
            var pedidoUi = new PedidoUi(
                pedido.ID,
                ObterHeader(pedido, ultimoPedidoDaLista),
                pedido.DataDeCriacao ?? pedido.DataEmissao,
                pedido.DataEmissao,
                _visibilidadeRentabilidadePresenter.Rentabilidade,
                _visibilidadeRentabilidadePresenter.Visivel,
                pedido.EmitidoPor,
                moeda,
                valor,
                pedido.IsFaturado,
                pedido.IsOnline,
                pedido.StatusB2B,
                pedido.Origem,
                pedido.ClienteNomeFantasia ?? string.Empty,
                pedido.ClienteRazaoSocial ?? string.Empty,
                pedido.RepresentadaNomeFantasia,
                !Sessao.sessao.EmpresaLogada.IsIndustria,
                pedido.CondicaoPagamento,
                _historicoStatusPedidoGatewaySQLite.ObterHistoricoStatusAtualDoPedido(pedido.ID),
                pedido.StatusPedido,
                pedido.Status,
                pedido.DescricaoPedidoOuOrcamento,
                pedido.Numero
            );

            return pedidoUi;
        }

        private bool ObterHeader(Pedido pedido, PedidoUi? ultimoPedidoDaLista)
        {
            // A header starts a new date group. Example: two consecutive orders with equal
            // DataEmissao give the second one false.
            if (ultimoPedidoDaLista is null) return true;
            return pedido.DataEmissao != ultimoPedidoDaLista.Value.DataEmissao;
        }

        private (string moeda, string valor) ObterModedaEValor(Pedido pedido)
        {
            var totalDoPedido = pedido.Total;
            // The formatted total is split on spaces into currency and value. Fewer than two parts
            // throws on indexing, and any parts after the second are ignored.
            var moedaEValor = CasasDecimais.CamposDoPedido.TotalDoPedido.ApresentarComMoeda(totalDoPedido, "0")
                .Split(new[] { " " }, StringSplitOptions.RemoveEmptyEntries);

            return (moedaEValor[0], moedaEValor[1]);
        }

        public void NotificarItemDaAbaTodosReciclado(int position)
        {
            // Hands the paginator's task to TaskExceptions.TentarExecutar instead of awaiting it
            // here.
            TaskExceptions.TentarExecutar(_paginacao.AoExibirItemAsync(position));
        }

        public async Task<bool> RecarregarPedidoAsync(int pedidoId)
        {
            // Returns false only when the order is not in the loaded list.
            var pedidoUi = Pedidos.FirstOrDefault(p => p.ID == pedidoId);
            if (pedidoUi.Equals(default(PedidoUi))) return false;
            var pedido = PedidoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID).ObterPorId(pedidoId) as Pedido;

            // A changed emission date can move the order and change header flags elsewhere. The
            // view then shows a single loading placeholder while the whole list reloads.
            if (pedidoUi.DataEmissao != pedido.DataEmissao)
            {
                var pedidosComLoading = new List<PedidoUi> { PedidoUi.CriarPlaceholderDeLoading() };
                PedidosAtualizado?.Invoke(pedidosComLoading);
                await RecarregarListagemAsync();
                return true;
            }

            // The date is unchanged, so the neighbours' header flags stay valid, and only this
            // item is rebuilt in place, compared against the item before it.
            PedidoUi? pedidoUiAnterior = null;
            var indice = Pedidos.IndexOf(pedidoUi);

            if (indice > 0)
                pedidoUiAnterior = Pedidos[indice - 1];

            var pedidoUiAtualizado = await CriarPedidoUiAsync(pedido, pedidoUiAnterior);
            Pedidos[indice] = pedidoUiAtualizado;

            PedidosAtualizado?.Invoke(Pedidos);
            return true;
        }

        public enum AbaSelecionadaEnum
        {
            TodosOsPedidos = 0,
            NaoEnviados = 1
        }
    }
}
