/*
 * Runs an order-item grade editor: it loads the aggregator product's variations and the active
 * products of the item's grade snapshot, then tracks which variation items and which products the
 * user has selected. Selected variation items narrow the product list; a pending quantity, typed
 * or stepped, is then applied to every selected product, which rebuilds the order. CarregarDados
 * must be awaited before almost any other member, because it fills _todasAsVariacoes,
 * _itensAdicionados and _todosOsProdutos. Most selection changes are followed by a call to
 * IAoAtualizarVariacaoSelecionada.AtualizarDadosDaViewModel with a wait value and an update type.
 */
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Pedidos.CatalogoProdutos;
using Core.Pedidos.Modelo;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Modelo.UseCases;
using Core.Produtos;
using Core.Produtos.Grades.V3;
using Core.Produtos.Grades.V3.Gateways;
using Core.Produtos.Grades.V3.UseCases;
using Core.Produtos.Imagens;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Core.Pedidos.ViewModels
{
    public class EdicaoGradeViewModel : IEdicaoGradeViewModel
    {
        public string QuantidadeSelecionadosFormatado => FormatarQuantidade(_produtosSelecionados.Count);

        /// <summary>
        /// Appends "s" unless the count is exactly one: 0 gives "0 selecionados", 1 gives "1
        /// selecionado", 3 gives "3 selecionados".
        /// </summary>
        private string FormatarQuantidade(int quantidade)
            => $"{quantidade} selecionado{(quantidade == 1 ? "" : "s")}";

        /// <summary>
        /// Empty text when the aggregator product has no multiple, so no hint is shown.
        /// </summary>
        public string MultiplosFormatado => FormatarMultiplos(ProdutoAgregador.Multiplo);

        private string FormatarMultiplos(decimal? multiplo)
        {
            if (!multiplo.HasValue)
            {
                return string.Empty;
            }

            return $"Vendido em múltiplos de {multiplo}";
        }

        public string QuantidadeFormatada => FormatarQuantidade();

        /// <summary>
        /// A blank result means no quantity is pending; the field shows nothing rather than 0.
        /// </summary>
        private string FormatarQuantidade()
        {
            if (_quantidadeAtual.HasValue)
            {
                return $"{_quantidadeAtual}";
            }

            return "";
        }

        public void AdicionarQuantidade()
        {
            // A blank quantity starts from 0. The step comes from IncrementarQuantidadeDoProduto
            // using the aggregator's multiple, and 0 is passed when that multiple is null.
            _quantidadeAtual = IncrementarQuantidadeDoProduto.Executar(_quantidadeAtual ?? 0, ProdutoAgregador.Multiplo.GetValueOrDefault());
        }

        public void RemoverQuantidade()
        {
            // With no pending quantity there is nothing to decrement, so a blank field stays
            // blank.
            if (!_quantidadeAtual.HasValue)
            {
                return;
            }

            _quantidadeAtual = DecrementarQuantidadeDoProduto.Executar(_quantidadeAtual.GetValueOrDefault(), ProdutoAgregador.Multiplo.GetValueOrDefault());
        }

        private readonly IProdutoGateway _produtoGateway;
        private readonly IProdutoGradeSnapshotGateway _produtoGradeSnapshotGateway;
        /// <summary>
        /// Created in CarregarDados for the item's snapshot, the logged company and the order's
        /// represented company; it supplies the name and colour of each grade product.
        /// </summary>
        private Core.Pedidos.Modelo.Helpers.ProdutoService _produtoService;
        /// <summary>
        /// Replaced rather than changed in place: RemoverItem and AdicionarOuAtualizarItem return
        /// the order that is stored back here.
        /// </summary>
        private Core.Pedidos.Modelo.ModeloPedido _modeloPedido;
        /// <summary>
        /// Ids of the products that will receive the pending quantity. It is cleared after every
        /// AtribuirQuantidades and pruned when the variation selection narrows.
        /// </summary>
        private List<int> _produtosSelecionados = new List<int>();
        public readonly ModeloProduto ProdutoAgregador;
        /// <summary>
        /// The order item that opened this editor. Its prices, discounts, taxes and snapshot id are
        /// copied into each item that AtribuirQuantidade creates.
        /// </summary>
        private ModeloItemPedido _modeloItemPedidoAgregador;
        /// <summary>
        /// Order items of this grade group. It is refreshed after each add or remove, so it always
        /// follows _modeloPedido.
        /// </summary>
        private List<ModeloItemPedido> _itensAdicionados;
        private readonly IObterItensDeGradeV3UseCase _obterItensDeGradeV3UseCase;
        private readonly ObterProdutosGradePorVariacaoUseCase _obterProdutosGradePorVariacaoUseCase;
        private readonly IAoAtualizarVariacaoSelecionada _aoAtualizarDadosDaViewModel;
        /// <summary>
        /// Maps a variation id to the ids of its selected items. Keys are created on demand, and
        /// the removal paths delete a key once its list is empty, so Count reflects how many
        /// variations have a selection.
        /// </summary>
        private readonly Dictionary<int, List<int>> _variacoesSelecionadas;
        private readonly bool _representadaControlaEstoque;
        private readonly string _grupoGrade;
        private List<ModeloProduto> _todosOsProdutos;
        private List<int> _todosOsIdsDosProdutos;
        /// <summary>
        /// Each variation paired with its items, in the order the use case returns them; the last
        /// entry is never preselected during loading.
        /// </summary>
        private List<(Variacao variacao, List<ItemVariacao> itensVariacao)> _todasAsVariacoes;
        /// <summary>
        /// Wait values passed to AtualizarDadosDaViewModel: the short one after selection changes,
        /// none after quantities are applied.
        /// </summary>
        private const int EsperaCurta = 200;
        private const int SemEspera = 0;

        /// <summary>
        /// Only stores dependencies and creates the empty selection map; no data is read until
        /// CarregarDados.
        /// </summary>
        public EdicaoGradeViewModel(
            ModeloProduto produtoAgregador,
            IProdutoGateway produtoGateway,
            IObterItensDeGradeV3UseCase obterItensDeGradeV3UseCase,
            ObterProdutosGradePorVariacaoUseCase obterProdutosGradePorVariacaoUseCase,
            IAoAtualizarVariacaoSelecionada aoAtualizarDadosDaViewModel,
            bool representadaControlaEstoque,
            string grupoGrade,
            IProdutoGradeSnapshotGateway produtoGradeSnapshotGateway)
        {
            ProdutoAgregador = produtoAgregador;
            _produtoGateway = produtoGateway;
            _obterItensDeGradeV3UseCase = obterItensDeGradeV3UseCase;
            _obterProdutosGradePorVariacaoUseCase = obterProdutosGradePorVariacaoUseCase;
            _aoAtualizarDadosDaViewModel = aoAtualizarDadosDaViewModel;
            _variacoesSelecionadas = new Dictionary<int, List<int>>();
            _representadaControlaEstoque = representadaControlaEstoque;
            _grupoGrade = grupoGrade;
            _produtoGradeSnapshotGateway = produtoGradeSnapshotGateway;
        }

        /// <summary>
        /// Stores the item and order, builds the product service on the calling thread, then does
        /// the heavy loading in a background task; ObterTodosOsProdutosGrade depends on
        /// _produtoService being set first.
        /// </summary>
        public async Task CarregarDados(ModeloItemPedido modeloItemPedido, ModeloPedido modeloPedido)
        {
            _modeloItemPedidoAgregador = modeloItemPedido;
            _modeloPedido = modeloPedido;
            _produtoService = ProdutoServiceFactory.Make(modeloItemPedido.ProdutoGradeSnapshotID.GetValueOrDefault(), Sessao.sessao.EmpresaLogada.ID, _modeloPedido.Representada.Id);

            await AppTask.Run(async () =>
            {
                _todasAsVariacoes = _obterItensDeGradeV3UseCase.Executar(ProdutoAgregador, modeloItemPedido.ProdutoGradeSnapshotID);

                // Preselects the first item of every variation except the last, because the loop
                // stops at Count - 1. For example, with three variations the first two get their
                // first item and the third is left for the user, which already meets the Count - 1
                // threshold in ObterProdutosGradeParaSelecao. The no-callback variant is used so
                // loading raises no view updates.
                for (var i = 0; i < _todasAsVariacoes.Count - 1; i++)
                {
                    var (variacao, _) = _todasAsVariacoes[i];
                    var itemVariacao = _todasAsVariacoes[i].itensVariacao.FirstOrDefault();
                    if (itemVariacao != null)
                    {
                        SelecionarItemVariacaoSemCallback(variacao.ID, itemVariacao.ID);
                    }
                }

                // Items the order already holds in this grade group.
                _itensAdicionados = _modeloPedido.ItensDeGrade(_grupoGrade).ToList();

                var todosOsProdutos = await ObterTodosOsProdutosGrade(modeloItemPedido.ProdutoGradeSnapshotID);
                _todosOsProdutos = todosOsProdutos;
                _todosOsIdsDosProdutos = _todosOsProdutos.Select(produtoGrade => produtoGrade.Id).ToList();
            });
        }
        private async Task<List<ModeloProduto>> ObterTodosOsProdutosGrade(int? produtoGradeSnapshotID)
        {
            // Reads the snapshot and keeps only the ids of its active products. A null snapshot
            // yields an empty id list for the gateway. Each loaded product is rebuilt as a
            // ModeloProduto, with its local image path fetched asynchronously and its name and
            // colour taken from _produtoService. Task.WhenAll runs the image lookups concurrently
            // and keeps the results in gateway order.
            var snapshot = _produtoGradeSnapshotGateway.ObterPorSnapshotId(produtoGradeSnapshotID);
            var produtoIds = snapshot?.ListaProdutoGrades.Where(pg => pg.Ativo).Select(pg => pg.ProdutoId).ToList();
            return (await Task.WhenAll(_produtoGateway.BuscarProdutosDaGradePorID(produtoIds ?? new List<int>(0))
                .Select(async produto =>
                {
                    string caminhoLocalImagemDoProduto = await ObterCaminhoDaImagemDoProduto.ExecutarAsync(produto.ID);
                    var nomeDoProduto = _produtoService.ObterNome(produto.ID);
                    var corDoProduto = _produtoService.ObterCor(produto.ID);

                    return new ModeloProduto(
                        produto.ID,
                        produto.Codigo,
                        nomeDoProduto,
                        produto.Unidade,
                        produto.Multiplo,
                        produto.PesoDimensoesUnitario,
                        produto.PesoBruto,
                        produto.IPI,
                        produto.TipoIPI,
                        produto.ST,
                        produto.Altura,
                        produto.Largura,
                        produto.Comprimento,
                        produto.PrecoTabela,
                        produto.SaldoEstoqueAjustado,
                        produto.Tipo,
                        produto.ProdutoAgregadorId,
                        produto.PrecosEspecificos,
                        produto.Observacao,
                        produto.VersaoGrade,
                        caminhoLocalImagemDoProduto,
                        corDoProduto);
                })))
            .ToList();
        }

        public async Task<List<ItemGradeV3>> ObterVariacoesParaSelecao(CancellationToken cancellationToken, int? snapshotId)
        {
            // Asks the use case for the variations again on each call instead of reusing
            // _todasAsVariacoes, and passes the token to AppTask.Run.
            return await AppTask.Run(() => _obterItensDeGradeV3UseCase
                .Executar(ProdutoAgregador, snapshotId)
                .Select(variacao => new ItemGradeV3(variacao.variacao, variacao.itensVariacao))
                .ToList(), cancellationToken);
        }

        public Dictionary<int, List<int>> ObterVariacoesSelecionadas()
        {
            // Returns the live map, so any caller changes alter this view model's selection state.
            return _variacoesSelecionadas;
        }

        public async Task<List<ModeloProduto>> ObterProdutosGradeParaSelecao(CancellationToken cancellationToken)
        {
            // Returns nothing until at least Count - 1 variations have a selection. With two
            // variations one selected variation is enough; with a single variation the test is 0 <
            // 0, so filtering always runs.
            if (_variacoesSelecionadas.Count < _todasAsVariacoes.Count - 1)
            {
                return new List<ModeloProduto>(0);
            }

            return await AppTask.Run(() =>
            {
                // Pipeline: flatten the selected item ids, load the product-to-item links for them
                // in the snapshot, group the links by loaded product, keep the products whose
                // links cover Count - 1 selected items, then map them to models and sort.
                var itemVariacaoIds = ObterIdsDeItensDeVariacaoSelecionados();

                var produtoDosSelecionados = ObterProdutoItemVariacaoDosSelecionados(itemVariacaoIds);

                var produtosComVariacoes = ObterProdutosComVariacoes(produtoDosSelecionados)
                     .ToDictionary<IGrouping<int, ProdutoItemVariacao>, int, List<int>>(item => item.Key,
                                                                                        item => item.Select(i => i.ItemVariacaoId).ToList());

                // Only selected ids that link to some product end up here.
                var produtoItemVariacaoIdsSelecionados = produtoDosSelecionados
                        .Select(i => i.ItemVariacaoId)
                        .ToList();

                var produtosParaExibicao = produtosComVariacoes
                        .Where(produtoVariacoes => ProdutoContemItemVariacaoSelecionados(produtoItemVariacaoIdsSelecionados, produtoVariacoes.Value))
                        .Select(item => item.Key)
                        .ToList();

                return ObterProdutosDeGradeParaSelecao(produtosParaExibicao);
            }, cancellationToken);
        }

        private bool ProdutoContemItemVariacaoSelecionados(List<int> produtoItemVariacaoIdsSelecionados, List<int> variacoesDoProduto)
        {
            // Any product passes when there is only one variation. Otherwise the product's linked
            // ids that are also selected must number exactly Count - 1. Example: with three
            // variations, item 10 selected in one and items 20 and 21 in another, a product linked
            // to 10 and 21 gives 2 and passes, while one linked only to 10 gives 1 and is dropped.
            if (_todasAsVariacoes.Count == 1)
            {
                return true;
            }

            return produtoItemVariacaoIdsSelecionados.Intersect(variacoesDoProduto).Count() == _todasAsVariacoes.Count - 1;
        }

        private List<ModeloProduto> ObterProdutosDeGradeParaSelecao(List<int> produtosParaExibicao)
        {
            // Builds the final list from the loaded models, then sorts it.
            var produtosDaGradeParaExibicao = _todosOsProdutos
                .Where(produtoGrade => produtosParaExibicao.Contains(produtoGrade.Id))
                .ToList();

            return OrdenarProdutos(produtosDaGradeParaExibicao);
        }

        private string OrdenarPorTamanhoOuTexto(string texto, int posicao)
        {
            // Names are split on '•', and each trimmed segment is used as a sort key. A segment
            // found in TamanhosOrdenadosComoString is replaced by its mapped string, so known
            // sizes sort by that table instead of alphabetically. A missing segment yields an
            // empty key, which sorts first.
            var separados = texto.Split('•');
            if (posicao >= separados.Length) return string.Empty;

            var textoAtual = separados[posicao].Trim();
            return ModeloPedidoConstants.TamanhosOrdenadosComoString.TryGetValue(textoAtual, out var tamanho) ? tamanho : textoAtual;
        }

        private string OrdenarPorTexto(string texto, int posicao)
        {
            var separados = texto.Split('•');
            return posicao >= separados.Length ? string.Empty : separados[posicao].Trim();
        }

        private List<ModeloProduto> OrdenarProdutos(List<ModeloProduto> produtos)
        {
            // Sorts by the first name segment, mapped for sizes, then by the second and third
            // segments as plain text.
            return produtos
                .OrderBy(p => OrdenarPorTamanhoOuTexto(p.Nome, 0))
                .ThenBy(p => OrdenarPorTexto(p.Nome, 1))
                .ThenBy(p => OrdenarPorTexto(p.Nome, 2))
                .ToList();
        }

        private List<IGrouping<int, ProdutoItemVariacao>> ObterProdutosComVariacoes(List<ProdutoItemVariacao> produtoItensVariacao)
        {
            // Drops links to products that were not loaded, such as inactive ones in the snapshot.
            return produtoItensVariacao
                    .Where(produtoItemVariacao => _todosOsIdsDosProdutos.Contains(produtoItemVariacao.ProdutoId))
                    .GroupBy(p => p.ProdutoId)
                    .ToList();
        }

        private List<ProdutoItemVariacao> ObterProdutoItemVariacaoDosSelecionados(List<int> itemVariacaoIdsSelecionadas)
            => _obterProdutosGradePorVariacaoUseCase.ObterPorItemVariacaoIds(itemVariacaoIdsSelecionadas, _modeloItemPedidoAgregador.ProdutoGradeSnapshotID)
                .ToList();

        private List<int> ObterIdsDeItensDeVariacaoSelecionados()
        => _variacoesSelecionadas
                .SelectMany(v => v.Value)
                .ToList();

        public ModeloItemPedido ObterItemPedido()
        {
            // A copy of the aggregator item whose policy discounts come from the first item
            // already added in the group, or an empty array when there is none.
            return _modeloItemPedidoAgregador with
            {
                _descontosDePolitica = _itensAdicionados?.FirstOrDefault()?.DescontosDePolitica.ToArray() ?? System.Array.Empty<Desconto>()
            };
        }

        public int? ObterProdutoGradeSnapshotID()
        {
            // Snapshot of the item being edited, as set by CarregarDados.
            return _modeloItemPedidoAgregador.ProdutoGradeSnapshotID;
        }

        public List<ModeloItemPedido> ObterItensJaAdicionado()
        {
            // Same list as ObterItensAdicionados; it is null until CarregarDados has run.
            return _itensAdicionados;
        }

        public bool ItemVariacaoEstaSelecionado(int variacaoId, int itemVariacaoId)
        {
            // An unknown variation counts as not selected and leaves the map unchanged.
            if (!_variacoesSelecionadas.ContainsKey(variacaoId))
            {
                return false;
            }

            return _variacoesSelecionadas[variacaoId].Contains(itemVariacaoId);
        }

        private void SelecionarItemVariacaoSemCallback(int variacaoId, int itemVariacaoId)
        {
            // Ensures the key exists, then adds the id only if it is absent, so a variation's list
            // holds no duplicates. No update is raised.
            var variacoesSelecionadas = ObterItensDaVariacaoSelecionada(variacaoId);
            var itensVariacaoSelecionados = variacoesSelecionadas[variacaoId];

            if (!itensVariacaoSelecionados.Contains(itemVariacaoId))
            {
                itensVariacaoSelecionados.Add(itemVariacaoId);
            }
        }

        public async Task SelecionarItemVariacao(int variacaoId, int itemVariacaoId)
        {
            SelecionarItemVariacaoSemCallback(variacaoId, itemVariacaoId);

            // Raises an update with the short wait and awaits it.
            await _aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(EsperaCurta, TipoAtualizacao.SelecionarItemVariacao);
        }

        private void RemoverSelecaoDoItemVariacaoSemCallback(int variacaoId, int itemVariacaoId)
        {
            // Fetching creates the key if it is missing. An emptied list is removed afterwards, so
            // an unselected variation does not count toward the Count - 1 threshold.
            var variacoesSelecionadas = ObterItensDaVariacaoSelecionada(variacaoId);
            var itensVariacaoSelecionados = variacoesSelecionadas[variacaoId];

            if (itensVariacaoSelecionados.Contains(itemVariacaoId))
            {
                itensVariacaoSelecionados.Remove(itemVariacaoId);
            }

            if (itensVariacaoSelecionados.Count == 0)
            {
                variacoesSelecionadas.Remove(variacaoId);
            }
        }

        public async Task RemoverSelecaoDoItemVariacao(int variacaoId, int itemVariacaoId)
        {
            // Order matters: the selection is narrowed first, then selected products are pruned
            // against the new filtered list, and only then is an update fired, without waiting and
            // without being awaited, through TaskExceptions.TentarExecutar.
            RemoverSelecaoDoItemVariacaoSemCallback(variacaoId, itemVariacaoId);
            await RemoverProdutosSelecionadosAoRemoverSelecaoDeItemVariacao();

            TaskExceptions.TentarExecutar(_aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(0, TipoAtualizacao.SelecionarItemVariacao));
        }

        private async Task RemoverProdutosSelecionadosAoRemoverSelecaoDeItemVariacao()
        {
            // Keeps only selected products still in the filtered list. If fewer than Count - 1
            // variations remain selected, that list is empty and every product selection is
            // cleared.
            var produtosDaGradeParaSelecao = await ObterProdutosGradeParaSelecao(CancellationToken.None);
            _produtosSelecionados = _produtosSelecionados.Where(produtoSelecionado =>
                produtosDaGradeParaSelecao.Select(produto => produto.Id).Contains(produtoSelecionado)).ToList();
        }

        public void SelecionarTodosOsItensDaVariacao(int variacaoId)
        {
            // Replaces the variation's selection with all of its item ids, then fires an update
            // that is not awaited. No product pruning follows.
            var variacoesSelecionadas = ObterItensDaVariacaoSelecionada(variacaoId);
            var todosOsItensDaVariacaoSelecionada = _todasAsVariacoes.FirstOrDefault(variacoes => variacoes.variacao.ID == variacaoId);
            variacoesSelecionadas[variacaoId] = todosOsItensDaVariacaoSelecionada.itensVariacao.Select(itemVariacao => itemVariacao.ID).ToList();

            TaskExceptions.TentarExecutar(_aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(0, TipoAtualizacao.SelecionarItemVariacao));
        }

        public async Task LimparOsItensDaVariacaoSelecionada(int variacaoId)
        {
            // Clears and then removes the key, so the variation stops counting as selected before
            // products are pruned.
            var variacoesSelecionadas = ObterItensDaVariacaoSelecionada(variacaoId);
            variacoesSelecionadas[variacaoId].Clear();
            variacoesSelecionadas.Remove(variacaoId);

            await RemoverProdutosSelecionadosAoRemoverSelecaoDeItemVariacao();

            TaskExceptions.TentarExecutar(_aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(0, TipoAtualizacao.SelecionarItemVariacao));
        }

        public void SelecionarProduto(int produtoId)
        {
            // The id is added without a duplicate check; the update that follows is not awaited.
            _produtosSelecionados.Add(produtoId);
            TaskExceptions.TentarExecutar(_aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(EsperaCurta, TipoAtualizacao.SelecionarProduto));
        }

        public void RemoverSelecaoProduto(int produtoId)
        {
            // List.Remove drops only the first matching occurrence.
            _produtosSelecionados.Remove(produtoId);
            TaskExceptions.TentarExecutar(_aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(EsperaCurta, TipoAtualizacao.SelecionarProduto));
        }

        public List<int> ObterProdutoIdsSelecionados()
        {
            // The live list is returned, not a copy.
            return _produtosSelecionados;
        }

        public bool DeveHabilitarBotoesDoRodapeDosProdutos()
        {
            return _produtosSelecionados.Count > 0;
        }

        public bool RepresentadaControlaEstoque()
        {
            return _representadaControlaEstoque;
        }

        public async Task SelecionarTodosOsProdutos(bool exibirApenasOsAdicionados = false)
        {
            // With the flag set, selects the loaded products that already have an item in the
            // group; otherwise selects the current filtered list. The query reads neither
            // _produtosSelecionados nor its contents, so clearing that list before enumerating is
            // harmless.
            var produtosParaSelecionar = exibirApenasOsAdicionados
                    ? _todosOsProdutos.Where(produto => _itensAdicionados.Select(itemAdicionado => itemAdicionado.ProdutoId).Contains(produto.Id))
                    : await ObterProdutosGradeParaSelecao(CancellationToken.None);

            _produtosSelecionados.Clear();
            foreach (var produto in produtosParaSelecionar)
            {
                _produtosSelecionados.Add(produto.Id);
            }

            await _aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(EsperaCurta, TipoAtualizacao.SelecionarProduto);
        }

        public async Task LimparSelecaoDosProdutos()
        {
            _produtosSelecionados.Clear();
            await _aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(EsperaCurta, TipoAtualizacao.SelecionarProduto);
        }

        public bool EstaSelecionado(int produtoId)
        {
            return _produtosSelecionados.Contains(produtoId);
        }

        private Dictionary<int, List<int>> ObterItensDaVariacaoSelecionada(int variacaoId)
        {
            // Returns the whole map rather than the variation's list, so callers index it by
            // variacaoId; afterwards the key is guaranteed to exist.
            if (!_variacoesSelecionadas.ContainsKey(variacaoId))
            {
                _variacoesSelecionadas.Add(variacaoId, new List<int>());
            }

            return _variacoesSelecionadas;
        }

        private void AtribuirQuantidade(int produtoId, decimal quantidade)
        {
            // First throws if produtoId is not among the loaded products.
            var modeloItemPedido = _itensAdicionados.FirstOrDefault(item => item.ProdutoId == produtoId);
            var modeloProduto = _todosOsProdutos.First(produto => produto.Id == produtoId);

            // Zero or a negative quantity removes the product's existing item, or does nothing
            // when the product has no item.
            if (quantidade <= 0)
            {
                if (modeloItemPedido == null)
                {
                    return;
                }

                _modeloPedido = _modeloPedido.RemoverItem(modeloItemPedido.Id);
                _itensAdicionados = _modeloPedido.ItensDeGrade(modeloItemPedido.GrupoGrade).ToList();
                return;
            }

            // A positive quantity looks up the product's price under the aggregator's price table.
            // The existing item id is passed, or 0 when the product is new, and every other field
            // is copied from the aggregator item, with the quantity wrapped for GradeV3.
            var modeloTabelaPreco = Helper.ObterModeloTabelaPreco(_modeloItemPedidoAgregador.TabelaPreco.Id, produtoId);
            (_modeloPedido, _) = _modeloPedido.AdicionarOuAtualizarItem(
                modeloItemPedido?.Id ?? 0,
                modeloProduto,
                modeloProduto.Id,
                modeloTabelaPreco,
                _modeloItemPedidoAgregador.CotacaoMoeda,
                new Quantidade(quantidade, VersaoGrade.GradeV3),
                _modeloItemPedidoAgregador.DescontosEAcrescimosDoVendedor.ToArray(),
                _modeloItemPedidoAgregador.DescontosDePromocao.ToArray(),
                _modeloItemPedidoAgregador.DescontosDePolitica.ToArray(),
                _modeloItemPedidoAgregador.Moeda,
                _modeloItemPedidoAgregador.PrecoFinal,
                _modeloItemPedidoAgregador.Ipi,
                _modeloItemPedidoAgregador.TipoIpi,
                _modeloItemPedidoAgregador.PossuiSaldoFlex,
                _modeloItemPedidoAgregador.InformacoesAdicionais,
                _modeloItemPedidoAgregador.Ordem,
                _modeloItemPedidoAgregador.PrecoMinimo,
                _modeloItemPedidoAgregador._temAcessoAoRecursoConfiguracaoST,
                _modeloItemPedidoAgregador._aliquotaProdutoST,
                _modeloItemPedidoAgregador.ProdutoGradeSnapshotID,
                _grupoGrade,
                _modeloItemPedidoAgregador.ProdutoCodigo,
                _modeloItemPedidoAgregador.ProdutoNome,
                _modeloItemPedidoAgregador.ConfiguracaoIcmsSt,
                _modeloItemPedidoAgregador._clienteSuframa,
                _modeloItemPedidoAgregador.CategoriaId);

            // The refreshed group list follows the new order.
            _itensAdicionados = _modeloPedido.Itens.Where(item => item.GrupoGrade == _grupoGrade).ToList();
        }

        /// <summary>
        /// Applies the pending quantity to each selected product on a background thread. With no
        /// pending quantity the loop is skipped, but the quantity and selection are still cleared
        /// and the update still fires with no wait.
        /// </summary>
        public async Task AtribuirQuantidades()
        {
            await AppTask.Run(() =>
            {
                if (!_quantidadeAtual.HasValue)
                {
                    return;
                }

                foreach (var produtoId in _produtosSelecionados)
                {
                    AtribuirQuantidade(produtoId, _quantidadeAtual.GetValueOrDefault());
                }
            });

            _quantidadeAtual = null;
            _produtosSelecionados.Clear();

            await _aoAtualizarDadosDaViewModel.AtualizarDadosDaViewModel(SemEspera, TipoAtualizacao.AtualizarQuantidade);
        }

        public async Task RemoverQuantidadeDosSelecionados()
        {
            // Zero makes AtribuirQuantidade remove the item of every selected product.
            _quantidadeAtual = 0;
            await AtribuirQuantidades();
        }

        public void CarregarQuantidadeAPartirDoTexto(string valor)
        {
            // Blank text clears the pending quantity; any other text is trimmed and rounded by the
            // quantity field's decimal-places rule.
            if (string.IsNullOrWhiteSpace(valor))
            {
                _quantidadeAtual = null;
                return;
            }

            _quantidadeAtual = Core.CasasDecimais.CamposDoItemDoPedido.Quantidade.Arredondar(valor.Trim());
        }

        private decimal? _quantidadeAtual;

        public async Task<bool> ValidarQuantidade(CancellationToken token, string textoQuantidade, IExibirMensagemGradeV3Presenter exibirMensagemGradeV3Presenter)
        {
            // A cancelled token returns false before the text is parsed, so the pending quantity
            // is left untouched.
            if (token.IsCancellationRequested)
            {
                return false;
            }

            CarregarQuantidadeAPartirDoTexto(textoQuantidade);
            // Validation reads this view model, including the freshly parsed quantity, and checks
            // it against the multiple on a background thread.
            var (valido, mensagem) = await AppTask.Run(
                    () => ValidarModeloPedidoGradeUseCase.Executar(this, Validacoes.ValidarMultiplo),
                    token);

            // On failure the error is shown, and the quantity and selection stay in place for
            // correction.
            if (!valido)
            {
                exibirMensagemGradeV3Presenter.Executar(mensagem, TipoDaMensagem.MensagemDeErro);
                return false;
            }

            // Applying also clears the quantity and selection. A blank field still succeeds,
            // because AtribuirQuantidades skips the loop for a null quantity, so it gets the
            // message that nothing was updated.
            await AtribuirQuantidades();
            if (!string.IsNullOrWhiteSpace(textoQuantidade))
            {
                exibirMensagemGradeV3Presenter.Executar("Quantidade atualizada", TipoDaMensagem.MensagemDeSucesso);
            }
            else
            {
                exibirMensagemGradeV3Presenter.Executar("Nenhuma quantidade atualizada. Campo vazio.", TipoDaMensagem.MensagemDeSucesso);
            }

            return true;
        }

        public bool DeveExibirWidgetDoTeclado()
        {
            // The keyboard is shown only while at least one product is selected.
            return ObterProdutoIdsSelecionados().Any();
        }

        public List<ModeloItemPedido> ObterItensAdicionados()
        {
            return _itensAdicionados;
        }

        public ModeloPedido ObterModeloPedido()
        {
            // The latest order, after any quantities applied through AtribuirQuantidade.
            return _modeloPedido;
        }
    }
}
