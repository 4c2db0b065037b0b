/*
 * Reads products, their purchase history and their images from the local SQLite database, scoping
 * queries to the account ID given at construction. Buscar builds one SQL string piece by piece
 * while a parallel list collects the positional ? values, so each fragment must add its values in
 * the same order as its placeholders appear. The replenishment path chains several private
 * queries: recently bought products, then their aggregator products, then last-order info per
 * product, which is written back onto the product objects before sorting. Every query goes through
 * the shared MobileBD.bd.database connection.
 */
using Core.Categorias;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Representadas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos
{
    public class ProdutoGatewaySQLite : IProdutoGateway
    {
        /// <summary>
        /// Account scope. It is bound as empresa_id in the search, recent-purchase and last-item
        /// queries, and it filters images by EmpresaID.
        /// </summary>
        private readonly int ContaID;
        private const string ColunaCodigo = "codigo_pesquisavel";
        private const string ColunaNome = "nome_pesquisavel";
        private const string ColunaObservacoes = "observacoes_pesquisavel";

        public ProdutoGatewaySQLite(int contaID)
        {
            ContaID = contaID;
        }

        /// <summary>
        /// Returns active, non-deleted products of one representada that match every word of the
        /// search text; grade items themselves are excluded. Example: "caneta azul" splits into two
        /// words, so the values are 5 base values, 1 representada ID and 4 per word, 14 in all,
        /// plus one more when a plain limit applies. When qtdeDeRegistroPorPagina is positive,
        /// pagination is used and limiteDeProdutos is ignored.
        /// </summary>
        public IEnumerable<Produto> Buscar(
            Representada representada,
            string pesquisa,
            FiltroDeCategorias buscaPorCategoria = null,
            OrdenacaoDeProdutos ordenacao = OrdenacaoDeProdutos.PorCodigoENomeDoProduto,
            int limiteDeProdutos = 0,
            int paginaAtual = 0,
            int qtdeDeRegistroPorPagina = 0)
        {
            // The text is standardized by the same routine that fills the product's searchable
            // fields, so both sides are compared in the same form.
            pesquisa = PadronizarTextoPesquisavelUseCase.Executar(pesquisa);

            // The first five values bind, in order, to the exact-code test and the name LIKE in
            // the prioridade CASE, then to empresa_id, excluido and ativo in the base query. They
            // must stay first and in this order.
            var parametros = new List<object>
            {
                pesquisa,
                "%" + pesquisa + "%",
                this.ContaID,
                false,
                true
            };

            var query = this.ObterQueryProdutosPadrao();

            // Order matters: each filter appends its placeholders after those already in the query
            // and adds its values to parametros in the same order. The category filter adds no
            // values because its IDs are written straight into the SQL.
            query += FiltrarPorRepresentada(representada, parametros);

            query += FiltrarPorCategorias(buscaPorCategoria);

            query += FiltrarPorTextoDePesquisaPadrao(pesquisa, parametros);

            query += OrdenarResultado(ordenacao);

            if (qtdeDeRegistroPorPagina > 0)
            {
                query += this.LimitarResultadoPaginado(paginaAtual, qtdeDeRegistroPorPagina);
            }
            else
            {
                query += LimitarResultado(limiteDeProdutos, parametros);
            }

            // The array binds by position, so any mismatch between placeholders and values shifts
            // every binding after it.
            return MobileBD.bd.database.Query<Produto>(query, parametros.ToArray());
        }

        /// <summary>
        /// representada is dereferenced here, so callers must pass a non-null one.
        /// </summary>
        private static string FiltrarPorRepresentada(Representada representada, List<object> parametros)
        {
            parametros.Add(representada.ID);
            return " AND p.representada_id = ? ";
        }

        /// <summary>
        /// Category IDs are joined into the SQL text and are not bound as values. A null filter,
        /// Todas and any other value add no condition. TodasComAcesso also admits products whose
        /// category is null or empty, and SemCategoria keeps only those uncategorized products.
        /// </summary>
        private static string FiltrarPorCategorias(FiltroDeCategorias buscaPorCategoria)
        {
            if (buscaPorCategoria == null)
            {
                return string.Empty;
            }

            switch (buscaPorCategoria.Filtro)
            {
                case FiltroCategoria.Todas:
                    return string.Empty;
                case FiltroCategoria.TodasComAcesso:
                    return $@"
                    AND
                        (
                            p.categoria_id IN ({string.Join(", ", buscaPorCategoria.Categorias)}) OR
                            (p.categoria_id IS NULL OR p.categoria_id = '')
                        ) ";

                case FiltroCategoria.CategoriasSelecionadas:
                    return $@"
                    AND
                        p.categoria_id IN ({string.Join(", ", buscaPorCategoria.Categorias)}) ";

                case FiltroCategoria.SemCategoria:
                    return $@"
                    AND
                        (p.categoria_id IS NULL OR p.categoria_id = '') ";
                default:
                    return string.Empty;
            }
        }

        /// <summary>
        /// Each whitespace-separated word must appear in the product's searchable name, code or
        /// observations, or in the code of a grade item aggregated under it through the pg join.
        /// All words must match. Split() with no arguments also yields empty entries for repeated
        /// spaces, and these become '%%', which matches any non-null value.
        /// </summary>
        private static string FiltrarPorTextoDePesquisaPadrao(string pesquisa, List<object> parametros)
        {
            string filtros = string.Empty;

            if (!string.IsNullOrWhiteSpace(pesquisa))
            {
                foreach (var item in pesquisa.Split())
                {
                    filtros += @" AND (p.nome_pesquisavel LIKE ? OR p.codigo_pesquisavel LIKE ? OR pg.codigo_pesquisavel LIKE ? OR p.observacoes_pesquisavel LIKE ?)";
                    parametros.Add("%" + item + "%");
                    parametros.Add("%" + item + "%");
                    parametros.Add("%" + item + "%");
                    parametros.Add("%" + item + "%");
                }
            }

            return filtros;
        }

        /// <summary>
        /// prioridade comes from the base query: 0 for an exact searchable-code match, 1 for a name
        /// containing the text, 2 otherwise. Exact codes therefore list first, and ties sort by
        /// searchable name. Any other ordering sorts by ID.
        /// </summary>
        private static string OrdenarResultado(OrdenacaoDeProdutos ordenacao)
        {
            switch (ordenacao)
            {
                case OrdenacaoDeProdutos.PorCodigoENomeDoProduto: return " ORDER BY prioridade, p.nome_pesquisavel";
                default: return " ORDER BY p.id";
            }
        }

        /// <summary>
        /// A zero or negative limit adds nothing, which leaves the result unbounded.
        /// </summary>
        private static string LimitarResultado(int limiteDeProdutos, List<object> parametros)
        {
            string query = string.Empty;

            if (limiteDeProdutos > 0)
            {
                query += " LIMIT ? ";
                parametros.Add(limiteDeProdutos);
            }

            return query;
        }

        public IEnumerable<Produto> BuscarProdutosParaReposicao(int representadaID, int clienteID)
        {
            return BuscarProdutosParaReposicao(representadaID, clienteID, FiltroDeCategorias.Empty);
        }

        /// <summary>
        /// Builds the replenishment list for a client: products bought in recent orders, with grade
        /// items replaced by their aggregator products, each stamped with the date and quantity of
        /// its latest purchase and sorted newest first. Example: grade items 11 and 12 under
        /// aggregator 10 were bought; 11 and 12 leave the list, 10 joins it, and 10 gets the summed
        /// quantity of its latest order.
        /// </summary>
        public IEnumerable<Produto> BuscarProdutosParaReposicao(int representadaID, int clienteID, FiltroDeCategorias filtro)
        {
            var produtos = this.ObterProdutosJaComprados(representadaID, clienteID, filtro);

            // With no purchases there is nothing to enrich, so the empty list is returned as it
            // is.
            if (!produtos.Any())
            {
                return produtos;
            }

            // Both ID lists are taken before RemoveAll. string.Join reads the aggregator IDs
            // inside ObterProdutosAgregadores, and the grade IDs are still needed for the history
            // query after the grade items leave the list.
            var idsProdutosAgregadores = ObterIdsProdutosAgregadores(produtos);
            var produtosAgregadores = this.ObterProdutosAgregadores(idsProdutosAgregadores);

            var idsProdutosGrade = this.ObterIdsProdutosGrade(produtos);
            produtos.RemoveAll(x => idsProdutosGrade.Contains(x.ID));     //Por enquanto não será feita a reposição de produto único para produtos de grade

            produtos.AddRange(produtosAgregadores);

            // Aggregators have tipo 'A' and are not queried directly. Their history comes from the
            // grade IDs, which the history query maps to the aggregator ID.
            var idsProdutosSimplesEGrade = this.ObterIdsProdutosSimplesEGrade(produtos, idsProdutosGrade);
            var informacoesPorProduto = this.ObterInformacoesDaUltimaCompra(clienteID, idsProdutosSimplesEGrade);

            this.AtualizarInformacoesDaUltimaCompra(produtos, informacoesPorProduto);

            return produtos.OrderByDescending(produto => produto.DataDaUltimaCompra);
        }

        /// <summary>
        /// Counts only orders of this client, representada and account that have status '2' and
        /// were issued on or after midnight six months back, with non-deleted items and active,
        /// non-deleted products. DISTINCT folds a product bought in several orders into one row.
        /// </summary>
        private List<Produto> ObterProdutosJaComprados(int representadaID, int clienteID, FiltroDeCategorias filtro)
        {
            var dataRef = DateTime.Now.AddMonths(-6).Date;

            return MobileBD.bd.database.Query<Produto>($@"
                    SELECT DISTINCT 
                        p.id,
                        p.unique_id,
                        p.ultima_alteracao,
                        p.cadastrado_offline,
                        p.alterado_offline,
                        p.campos_alterados,
                        p.codigo,
                        p.nome,
                        p.comissao,
                        p.unidade,
                        p.preco_tabela,
                        p.preco_minimo,
                        p.ipi,
                        p.st,
                        p.tipo_ipi,
                        p.moeda,
                        p.qtde_imagens,
                        p.grades,
                        p.peso_bruto,
                        p.saldo_estoque,
                        p.excluido,
                        p.representada_id,
                        p.empresa_id,
                        p.categoria_id,
                        p.ativo,
                        p.ncm_id,
                        p.multiplo,
                        p.altura,
                        p.largura,
                        p.comprimento,
                        p.peso_dimensoes_unitario,
                        p.ArquivoId,
                        p.ImagemUrl,
                        p.tipo,
                        p.produto_agregador_id
                    FROM representadas_produto p
                      JOIN pedidos_itempedidoonline ip ON p.id = ip.produto_id
                      JOIN pedidos_pedidoonline pe ON ip.pedido_id = pe.id
                    WHERE pe.cliente_id = ?
                          AND pe.representada_id = ?
                          AND pe.empresa_id = ?
                          AND pe.data_emissao >= ?
                          AND pe.status = ?
                          AND ip.excluido = 0
                          AND p.excluido = 0
                          AND p.ativo = 1
                          {FiltrarPorCategorias(filtro)}
                ", clienteID, representadaID, ContaID, dataRef, "2");
        }

        /// <summary>
        /// The result is lazy: it is evaluated when enumerated, not when returned.
        /// </summary>
        private static IEnumerable<int> ObterIdsProdutosAgregadores(List<Produto> produtos)
        {
            return produtos.Where(x => x.ProdutoAgregadorId.HasValue).Select(x => x.ProdutoAgregadorId.Value);
        }

        /// <summary>
        /// Returns only rows that are active, not deleted and of tipo 'A'. An inactive aggregator
        /// therefore drops out, while the caller still removes its grade items.
        /// </summary>
        private List<Produto> ObterProdutosAgregadores(IEnumerable<int> idsProdutosAgregadores)
        {
            return MobileBD.bd.database.Query<Produto>($@"
                    SELECT DISTINCT 
                        p.id,
                        p.unique_id,
                        p.ultima_alteracao,
                        p.cadastrado_offline,
                        p.alterado_offline,
                        p.campos_alterados,
                        p.codigo,
                        p.nome,
                        p.comissao,
                        p.unidade,
                        p.preco_tabela,
                        p.preco_minimo,
                        p.ipi,
                        p.st,
                        p.tipo_ipi,
                        p.moeda,
                        p.qtde_imagens,
                        p.grades,
                        p.peso_bruto,
                        p.saldo_estoque,
                        p.excluido,
                        p.representada_id,
                        p.empresa_id,
                        p.categoria_id,
                        p.ativo,
                        p.ncm_id,
                        p.multiplo,
                        p.altura,
                        p.largura,
                        p.comprimento,
                        p.peso_dimensoes_unitario,
                        p.ArquivoId,
                        p.ImagemUrl,
                        p.tipo
                    FROM representadas_produto p
                    WHERE p.excluido = 0
                          AND p.ativo = 1
                          AND p.id IN ({string.Join(", ", idsProdutosAgregadores)})
                          AND p.tipo = 'A' 
                ");
        }

        private List<int> ObterIdsProdutosGrade(List<Produto> produtos)
        {
            return produtos.Where(x => x.Tipo == "G").Select(x => x.ID).Distinct().ToList();
        }

        /// <summary>
        /// Combines simple products with the grade IDs collected earlier; aggregators and any other
        /// type are left out.
        /// </summary>
        private IEnumerable<int> ObterIdsProdutosSimplesEGrade(List<Produto> produtos, List<int> idsProdutosGrade)
        {
            return produtos.Where(x => x.Tipo == "S").Select(x => x.ID).Concat(idsProdutosGrade);
        }

        /// <summary>
        /// The inner query maps each grade item to its aggregator ID through COALESCE, so the outer
        /// GROUP BY sums all grade quantities of one order under the aggregator. The only filters
        /// are the client, status '2' and non-deleted items. Rows come newest order first, and the
        /// loop keeps only the first row per product. Example: rows (10, order 7, later date, qty
        /// 5) and (10, order 3, earlier date, qty 2) keep only order 7 with quantity 5.
        /// </summary>
        private Dictionary<int, InformacoesDaUltimaCompra> ObterInformacoesDaUltimaCompra(int clienteID, IEnumerable<int> idsProdutosSimplesEGrade)
        {
            var informacoesDaUltimaCompra = MobileBD.bd.database.Query<InformacoesDaUltimaCompra>($@"
                    SELECT
                      pedido_id AS PedidoID,
                      produto_id as ProdutoID,
                      item_pedido_id AS ItemPedidoID,
                      MAX(data_emissao) as Data,
                      SUM(quantidade) as Quantidade
                    FROM (SELECT
                            pe.id AS pedido_id,
                            COALESCE(p.produto_agregador_id, p.id) AS produto_id,
                            ip.id AS item_pedido_id,
                            pe.data_emissao,
                            ip.quantidade
                          FROM representadas_produto p
                          JOIN pedidos_itempedidoonline ip ON p.id = ip.produto_id
                          JOIN pedidos_pedidoonline pe ON ip.pedido_id = pe.id
                          WHERE ip.produto_id IN ({string.Join(", ", idsProdutosSimplesEGrade)})
                                AND pe.cliente_id = ?
                                AND pe.status = ?
                                AND ip.excluido = 0
                    )
                    GROUP BY produto_id, pedido_id
                    ORDER BY data_emissao DESC, item_pedido_id DESC
                ", new object[] { clienteID, "2" });

            var informacoesPorProduto = new Dictionary<int, InformacoesDaUltimaCompra>();

            foreach (var informacoes in informacoesDaUltimaCompra)
            {
                if (!informacoesPorProduto.ContainsKey(informacoes.ProdutoID))
                {
                    informacoesPorProduto.Add(informacoes.ProdutoID, informacoes);
                }
            }

            return informacoesPorProduto;
        }

        /// <summary>
        /// Each product ID is written at most once, on its first occurrence in the list. Products
        /// without an entry in the dictionary are left untouched.
        /// </summary>
        private void AtualizarInformacoesDaUltimaCompra(List<Produto> produtos, Dictionary<int, InformacoesDaUltimaCompra> informacoesPorProduto)
        {
            var idsProdutosProcessados = new List<int>();

            foreach (var produto in produtos)
            {
                if (!idsProdutosProcessados.Contains(produto.ID) && informacoesPorProduto.ContainsKey(produto.ID))
                {
                    var informacoes = informacoesPorProduto[produto.ID];

                    produto.DataDaUltimaCompra = informacoes.Data;
                    produto.QuantidadeDaUltimaCompra = informacoes.Quantidade;

                    idsProdutosProcessados.Add(produto.ID);
                }
            }
        }

        /// <summary>
        /// Finds the latest order that contains produtoID, or any product whose aggregator is
        /// produtoID, under the same six-month, status and account rules as the replenishment list.
        /// When the matched product's type equals the Grade code, the quantities of that order's
        /// items are summed; otherwise a single item's quantity is used.
        /// </summary>
        public InformacoesDaUltimaCompra ObterInformacoesDaUltimaCompraDoItem(int clienteID, int representadaID, int produtoID)
        {
            return MobileBD.bd.database.FindWithQuery<InformacoesDaUltimaCompra>($@"
                    SELECT 
                        pedido.id AS PedidoID, 
                        pedido.numero AS Numero, 
                        pedido.data_emissao AS Data, 
                        CASE produto.tipo WHEN ? THEN SUM(item.quantidade) ELSE item.quantidade END AS Quantidade, 
                        item.preco_final AS PrecoFinal 
                    FROM pedidos_pedidoonline pedido 
                    INNER JOIN pedidos_itempedidoonline item ON item.pedido_id = pedido.id 
                    INNER JOIN representadas_produto produto ON produto.id = item.produto_id
                    WHERE 
                        pedido.cliente_id = ? 
                        AND pedido.representada_id = ? 
                        AND pedido.empresa_id = ? 
                        AND pedido.data_emissao >= ? 
                        AND pedido.status = ? 
                        AND item.excluido = 0 
                        AND produto.excluido = 0 
                        AND produto.ativo = 1 
                        AND produto.id IN (
                            SELECT id FROM representadas_produto WHERE COALESCE(produto_agregador_id, id) = ?
                        )
                    GROUP BY pedido.id 
                    ORDER BY pedido.data_emissao DESC 
                    LIMIT 1
                    ",
                new object[] {
                    TipoProdutoEnum.Grade,
                    clienteID,
                    representadaID,
                    this.ContaID,
                    DateTime.Now.AddMonths(-6).Date,
                    "2",
                    produtoID
                });
        }

        /// <summary>
        /// No ativo or excluido filter is applied here. A missing ID raises
        /// ProdutoInexistenteException; the method does not return null.
        /// </summary>
        public Produto BuscarPorID(int produtoID)
        {
            var produtos = MobileBD.bd.database.Query<Produto>("SELECT * FROM representadas_produto WHERE id = ?", produtoID);

            if (produtos.Any())
            {
                return produtos.First();
            }
            else
            {
                throw new ProdutoInexistenteException(produtoID);
            }
        }

        /// <summary>
        /// The IDs are written into the SQL text. Only active, non-deleted products are returned,
        /// sorted by name.
        /// </summary>
        public IEnumerable<Produto> BuscarProdutosPorID(IEnumerable<int> produtoIDs)
        {
            return MobileBD.bd.database.Query<Produto>($@"
                SELECT *
                FROM representadas_produto
                WHERE id in ({string.Join(",", produtoIDs)})
                    AND ativo = 1
                    AND excluido = 0
                ORDER BY nome");
        }

        /// <summary>
        /// Works like BuscarProdutosPorID but keeps inactive and deleted rows.
        /// </summary>
        public IEnumerable<Produto> BuscarProdutosDaGradePorID(IEnumerable<int> produtoIDs)
        {
            return MobileBD.bd.database.Query<Produto>($@"
                SELECT *
                FROM representadas_produto
                WHERE id in ({string.Join(",", produtoIDs)})
                ORDER BY nome");
        }

        /// <summary>
        /// Only id and saldo_estoque are selected, so every other field of the returned products
        /// stays at its default.
        /// </summary>
        public IEnumerable<Produto> BuscarProdutosSomenteComSaldoEstoquePorProdutoAgregadorId(int produtoAgregadorId)
        {
            var queryBusca = $@"SELECT id, saldo_estoque
                           FROM representadas_produto
                          WHERE produto_agregador_id = {produtoAgregadorId}
                            AND ativo = 1
                            AND excluido = 0";

            return MobileBD.bd.database.Query<Produto>(queryBusca);
        }

        /// <summary>
        /// The LEFT JOIN pulls in grade items whose aggregator is p, so the word filter can match
        /// their codes. DISTINCT folds the resulting duplicate rows back to one per product. tipo
        /// != 'G' excludes the grade items themselves. The five ? here take the first five values
        /// from Buscar.
        /// </summary>
        private string ObterQueryProdutosPadrao()
        {
            return @"
                    SELECT distinct
                        p.id,
                        p.unique_id,
                        p.ultima_alteracao,
                        p.cadastrado_offline,
                        p.alterado_offline,
                        p.campos_alterados,
                        p.codigo,
                        p.nome,
                        p.comissao,
                        p.unidade,
                        p.preco_tabela,
                        p.preco_minimo,
                        p.ipi,
                        p.st,
                        p.tipo_ipi,
                        p.moeda,
                        p.qtde_imagens,
                        p.grades,
                        p.peso_bruto,
                        p.saldo_estoque,
                        p.excluido,
                        p.representada_id,
                        p.empresa_id,
                        p.categoria_id,
                        p.ativo,
                        p.ncm_id,
                        p.multiplo,
                        p.altura,
                        p.largura,
                        p.comprimento,
                        p.peso_dimensoes_unitario,
                        p.ArquivoId,
                        p.ImagemUrl,
                        p.tipo,
                        p.produto_grade_snapshot_id,
                        p.precos_especificos,
                        CASE 
                            WHEN p.codigo_pesquisavel != '' AND p.codigo_pesquisavel == ? THEN 0  
                            WHEN p.nome_pesquisavel LIKE ? THEN 1 
                            ELSE 2 END AS prioridade
                    FROM representadas_produto p
                    LEFT JOIN representadas_produto pg ON pg.produto_agregador_id = p.id
                    WHERE p.empresa_id = ?
                        AND p.excluido = ?
                        AND p.ativo = ?
                        AND p.tipo != 'G' ";
        }

        /// <summary>
        /// paginaAtual is zero-based, and the query uses SQLite's LIMIT offset, count form.
        /// Example: page 2 with 20 per page gives LIMIT 40, 20, which is rows 41 to 60.
        /// </summary>
        private string LimitarResultadoPaginado(int paginaAtual, int qtdeDeRegistroPorPagina)
        {
            var paginaAtualLimit = paginaAtual * qtdeDeRegistroPorPagina;
            var query = $" LIMIT {paginaAtualLimit}, {qtdeDeRegistroPorPagina} ";

            return query;
        }

        /// <summary>
        /// Returns the non-deleted images of one product in this account. The query runs at ToList,
        /// so Take(1) for somentePrincipal limits what is fetched.
        /// </summary>
        public IEnumerable<ImagemProduto> BuscarImagens(int produtoID, bool somentePrincipal)
        {
            var listaImagens = MobileBD.bd.database.Table<ImagemProduto>().Where(
                    i => i.Excluido == false &&
                         i.ProdutoID == produtoID &&
                         i.EmpresaID == this.ContaID
            ).OrderBy(i => i.Ordem).OrderByDescending(i => i.UltimaAlteracao);

            if (somentePrincipal)
            {
                listaImagens = listaImagens.Take(1);
            }

            return listaImagens.ToList();
        }
    }
}
