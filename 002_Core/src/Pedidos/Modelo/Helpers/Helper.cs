/*
 * Converts orders and their items between persisted entities (Pedido, ItemPedido, Produto,
 * Cliente) and the model objects the order screen works with, in both directions. Loading goes
 * through ConverterItensDoPedidoParaCriarOModeloDePedido, which handles items with no grade group
 * first and then each grade group, resolving table prices, ICMS-ST settings, product data and
 * discount rules through gateways. Saving goes through ConverterDoModeloParaPedido, which rebuilds
 * the items from the model and flags as deleted any stored item the model no longer has. Several
 * methods read Sessao.sessao.EmpresaLogada.ID, so a logged-in company must exist. Conversion
 * failures are logged through DevLogGateway with a diagnostic dictionary and then rethrown.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Pedidos.Rentabilidade;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Gateway;
using Core.Pedidos;
using Core.Pedidos.Modelo;
using Core.Contatos;
using Core.Clientes;
using Core.Representadas;
using Core.Produtos;
using Core.Produtos.Imagens;
using Core;
using Core.Infraestrutura.Utils;
using Core.Impostos.ConfiguracoesICMSST;
using Core.TabelasDePreco;
using Core.PoliticasComerciais;

namespace Core.Pedidos.Modelo.Helpers
{
    using ItemPedido = Core.Pedidos.ItemPedido;
    using ModeloItemPedido = Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido;
    using Desconto = Core.Pedidos.Modelo.ItemPedido.Desconto;
    using ModeloTabelaPreco = Core.Pedidos.Modelo.ItemPedido.ModeloTabelaPreco;
    using IPolitica = Core.PoliticasComerciais.DescontosEmLote.IPolitica;

    /// <summary>
    /// Stateless static helpers with no fields, so every input and gateway arrives as a parameter
    /// or is built from the session company inside the call.
    /// </summary>
    public static class Helper
    {
        /// <summary>
        /// Extension that turns a grade-key to quantity map into an array of QuantidadeGrade, one
        /// entry per key, in the dictionary's enumeration order.
        /// </summary>
        public static QuantidadeGrade[] ConverterParaQuantidadeGrade(this Dictionary<string, decimal> dicionario)
        {
            //erros ficam presentes em casos de grade antiga de um produto que mudou de grade
            if (dicionario == null || !dicionario.Any())
                return new QuantidadeGrade[] { };

            // The array is sized to the key count, so each slot is filled exactly once by the loop
            // below.
            var quantidadeGrade = new QuantidadeGrade[dicionario.Count];

            for (var i = 0; i < dicionario.Count; i++)
            {
                // Each key is taken by position in Keys and its quantity read back through the
                // indexer, so slot i holds the pair for the i-th key; for example {"A":2,"B":3}
                // gives [("A",2),("B",3)].
                var gradeID = dicionario.Keys.ElementAt(i);
                var qtdGrade = new QuantidadeGrade(gradeID, dicionario[gradeID]);

                quantidadeGrade[i] = qtdGrade;
            }

            // A null or empty map never reaches this point; it returns an empty array above, so
            // callers always get a non-null array.
            return quantidadeGrade;
        }
        /// <summary>
        /// Builds a Quantidade for an item. Without a grade version only the plain decimal is used
        /// and the grade string is ignored; with a grade version the string is parsed into
        /// per-grade quantities and the plain decimal is not used.
        /// </summary>
        public static Quantidade ObterQuantidade(decimal quantidade, string quantidadeGradeString, VersaoGrade versaoGrade = VersaoGrade.Nenhuma)
        {
            // VersaoGrade.Nenhuma is the default, so callers that pass no version get a plain
            // quantity even when a grade string exists.
            if (versaoGrade == VersaoGrade.Nenhuma)
                return new Quantidade(quantidade);

            // Parsing and conversion run in this order: the string becomes a dictionary, then the
            // dictionary becomes the QuantidadeGrade array that the Quantidade constructor takes
            // together with the version.
            var dicionarioQuantidadeGrade = ObterQuantidadeGradeV2(quantidadeGradeString);
            var quantidadeGrade = ConverterParaQuantidadeGrade(dicionarioQuantidadeGrade);
            var qtd = new Quantidade(quantidadeGrade, versaoGrade);

            return qtd;
        }

        /// <summary>
        /// Metodo para ser utilizado OBRIGATORIAMENTE no resultado de <see cref="ConverterParaDicionarioGradeV2(Quantidade)"/>
        /// </summary>
        private static Dictionary<string, decimal> ObterQuantidadeGradeV2(string quantidadeGradeString)
        {
            // Parses the pipe-separated "gradeKey:quantity" format, for example "A:2|B:3.5" into
            // {"A":2, "B":3.5}.
            var dicionarioQuantidadeGrade = new Dictionary<string, decimal>();

            // Split('|') yields empty pieces for a trailing or doubled separator, such as "A:2|"
            // giving "A:2" and "", which the blank check below skips.
            var quantidadeGradeSplit = quantidadeGradeString.Split('|');
            foreach (var qtdGrade in quantidadeGradeSplit)
            {
                if (string.IsNullOrWhiteSpace(qtdGrade))
                    continue;

                //Destrinchar o valor da grade em si e associar a quantidade
                var valores = qtdGrade.Split(':');
                // The text after the first colon is parsed with decimal.TryParse under the current
                // culture; a piece whose value fails to parse is dropped without error instead of
                // stopping the whole parse.
                if (decimal.TryParse(valores[1], out var valor))
                {
                    // Assignment through the indexer instead of Add means a repeated grade key
                    // keeps the last quantity read, so "A:1|A:4" yields {"A":4}.
                    dicionarioQuantidadeGrade[valores[0]] = valor;
                }
            }

            return dicionarioQuantidadeGrade;
        }

        /// <summary>
        /// Builds one Desconto per applied rule by pairing it with its consolidated rule (matched
        /// on RegraID) and its active promotion (matched on PoliticaID). Either lookup source may
        /// be null and then counts as no match, while regrasAplicadas itself is enumerated
        /// directly.
        /// </summary>
        public static Desconto[] ConverterParaDescontoModelo
        (IEnumerable<Core.PoliticasComerciais.DescontosEmLote.IRegraItemPedido> regraConsolidada, IEnumerable<IPolitica> promocoesAtivas, IEnumerable<IRegra> regrasAplicadas)
        {
            var desconto = new List<Desconto>();

            foreach (var regraDoProduto in regrasAplicadas)
            {
                // The consolidated rule, when found, supplies the applied discount and the filter
                // JSON; without it the rule's first escalation step is used instead.
                var regraSelecionada =
                    regraConsolidada?.FirstOrDefault(r =>
                        r.RegraID == regraDoProduto.ID);

                var politicaSelecionada =
                    promocoesAtivas?.FirstOrDefault(p => p.ID == regraDoProduto.PoliticaID);

                // A missing promotion is logged and the loop goes on, so the resulting Desconto
                // gets an empty name and representada 0 instead of the item being skipped.
                if (politicaSelecionada == null)
                {
                    //Log pra tentar entender o que causou mais uma nullReference
                    DevLogGateway.LogarErro(new System.Exception(), new Dictionary<string, string>
                    {
                        { "Metodo", "ConverterParaDescontoModelo" },
                        { "Erro", $"Política é nula. Não encontrou politica com ID={regraDoProduto.PoliticaID}" },
                    });
                }

                // Arguments in order: rule id, policy id, policy name, applied discount, minimum
                // fixed at zero, maximum taken from the first escalation step, editable flag, a
                // true flag, saldo-flex flag, filter JSON, representada. Escalonamento must hold
                // at least one step because First() is called on it.
                desconto.Add(new Desconto(
                    regraDoProduto.ID,
                    regraDoProduto.PoliticaID,
                    politicaSelecionada?.Nome ?? string.Empty,
                    regraSelecionada?.Desconto ?? regraDoProduto.Escalonamento.First().Desconto,
                    decimal.Zero,
                    regraDoProduto.Escalonamento.First().Desconto,
                    regraDoProduto.Editavel,
                    true,
                    regraDoProduto.MovimentaSaldoFlex,
                    regraSelecionada?.Regra?.FiltroJson,
                    politicaSelecionada?.RepresentadaID ?? 0)); // 0 Define regra como sendo da coordenadora
            }

            // The array keeps the order of regrasAplicadas, one entry per applied rule.
            return desconto.ToArray();
        }

        /// <summary>
        /// Extension that copies an ICMS-ST configuration into the value model. Each nullable rate
        /// (ICMS destination, ICMS credit, MVA, PMC, base reduction) falls back to 0 through
        /// GetValueOrDefault, so an unset rate and a zero rate look the same in the model.
        /// </summary>
        public static ConfiguracaoIcmsSt ConverterParaConfiguracaoIcmsStModelo(this IConfiguracaoICMSST configuracaoIcmsst)
        {
            return new ConfiguracaoIcmsSt(configuracaoIcmsst.ID,
                configuracaoIcmsst.EstadoDestino,
                configuracaoIcmsst.NCMID,
                configuracaoIcmsst.TipoST,
                configuracaoIcmsst.ICMSDestino.GetValueOrDefault(),
                configuracaoIcmsst.ICMSCredito.GetValueOrDefault(),
                configuracaoIcmsst.ExcecaoFiscalID,
                configuracaoIcmsst.ValorMVA.GetValueOrDefault(),
                configuracaoIcmsst.ValorPMC.GetValueOrDefault(),
                configuracaoIcmsst.ReducaoDeBase.GetValueOrDefault(),
                configuracaoIcmsst.PrecoConsideradoNoCalculo);
        }

        /// <summary>
        /// Convenience overload that converts all of the order's own items by passing pedido.Itens
        /// to the overload below.
        /// </summary>
        public static Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido[] ConverterItensDoPedidoParaCriarOModeloDePedido(
            Pedido pedido,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoST,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            ITabelaPrecoGateway tabelaPrecoGateway,
            bool temAcessoAoBetaDeCasasDecimais,
        	IProdutoGateway produtoGateway,
            ModeloConfiguracaoRentabilidade configuracaoRentabilidade,
            IPromocaoGateway promocaoGateway,
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto)
        {
            return ConverterItensDoPedidoParaCriarOModeloDePedido(
                pedido,
                pedido.Itens,
                temAcessoAoRecursoDeSaldoFlex,
                temAcessoAoRecursoDeConfiguracaoST,
                politicaDeDescontosGateway,
                produtoTabelaPrecoGateway,
                tabelaPrecoGateway,
                temAcessoAoBetaDeCasasDecimais,
                produtoGateway,
                configuracaoRentabilidade,
                promocaoGateway,
                obterUrlDaImagemDoProduto);
        }

        /// <summary>
        /// Converts a list of order items into item models. Items whose GrupoGrades is blank are
        /// converted one by one as simple items, and items sharing a GrupoGrades value are handled
        /// per group as grade V3. Both passes append to the same list, so every simple item comes
        /// before every grade item in the returned array.
        /// </summary>
        public static ModeloItemPedido[] ConverterItensDoPedidoParaCriarOModeloDePedido(
            Pedido pedido,
            List<ItemPedido> itensPedido,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoST,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            ITabelaPrecoGateway tabelaPrecoGateway,
            bool temAcessoAoBetaDeCasasDecimais,
            IProdutoGateway produtoGateway,
            ModeloConfiguracaoRentabilidade configuracaoRentabilidade,
            IPromocaoGateway promocaoGateway,
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto)
        {
            // Shared output list that both conversion passes write into; the passes return nothing
            // themselves.
            var modeloItensPedido = new List<ModeloItemPedido>();

            //processar os itens dos pedido sem grade
            var itensPedidoSimples = itensPedido.Where(i => string.IsNullOrWhiteSpace(i.GrupoGrades));
            // The filter is deferred, so itensPedido is read by the simple-item pass only when
            // that pass enumerates it.
            ConverterParaItemPedidoSimples(
                pedido,
                temAcessoAoRecursoDeSaldoFlex,
                temAcessoAoRecursoDeConfiguracaoST,
                politicaDeDescontosGateway,
                temAcessoAoBetaDeCasasDecimais,
                itensPedidoSimples,
                modeloItensPedido,
                configuracaoRentabilidade,
                tabelaPrecoGateway,
                produtoTabelaPrecoGateway,
                promocaoGateway);

            // The grade pass gets the full list and selects the grouped items itself, so the
            // simple items above are never converted twice.
            ConverterParaItemPedidoGradeV3(
                pedido,
                itensPedido,
                temAcessoAoRecursoDeSaldoFlex,
                temAcessoAoRecursoDeConfiguracaoST,
                politicaDeDescontosGateway,
                produtoTabelaPrecoGateway,
                tabelaPrecoGateway,
                temAcessoAoBetaDeCasasDecimais,
                produtoGateway,
                modeloItensPedido,
                configuracaoRentabilidade,
                promocaoGateway,
                obterUrlDaImagemDoProduto
                );

            return modeloItensPedido.ToArray();
        }

        /// <summary>
        /// Converts grade V3 items group by group. The table, ICMS-ST configuration and
        /// ProdutoService are resolved once per group from its first item and reused for every item
        /// of that group, while price, product model and discounts are resolved per item.
        /// </summary>
        private static void ConverterParaItemPedidoGradeV3(
            Pedido pedido,
            List<ItemPedido> itensPedido,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoST,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            ITabelaPrecoGateway tabelaPrecoGateway,
            bool temAcessoAoBetaDeCasasDecimais,
            IProdutoGateway produtoGateway,
            List<ModeloItemPedido> modeloItensPedido,
            ModeloConfiguracaoRentabilidade configuracaoRentabilidade,
            IPromocaoGateway promocaoGateway,
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto)
        {
            //processar os grupos de grades
            var idsGruposGrade = itensPedido.Where(i => !string.IsNullOrWhiteSpace(i.GrupoGrades)).Select(i => i.GrupoGrades).Distinct();
            // Each distinct non-blank GrupoGrades value is processed once, whatever the number of
            // items that carry it.
            foreach (var grupoGrade in idsGruposGrade)
            {
                //buscar itens desse grupo de grades
                var itensDoGrupo = itensPedido.Where(i => i.GrupoGrades == grupoGrade).ToList();
                // A group id comes from the same list, so this guard only skips when the equality
                // filter finds nothing.
                if (!itensDoGrupo.Any())
                    continue;

                // The first item stands in for the whole group: its TabelaPrecoID, its NCM and the
                // order's client state and tax exception decide the table and the ICMS-ST settings
                // given to all items of the group.
                var itemPedido = itensDoGrupo.First();
                // ObterPorID may return null here; the per-item block below then leaves the table
                // model null instead of failing.
                var tabelaPreco = tabelaPrecoGateway.ObterPorID(itemPedido.TabelaPrecoID);
                // Client state and tax exception come from the order, so each group of the same
                // order is looked up with the same client data and differs only by the first
                // item's settings and NCM.
                var configuracaoICMSST = ObterConfiguracaoIcmsStModelo(
                    itemPedido,
                    pedido.ClienteEstado,
                    pedido.Cliente?.ExcecaoFiscalID);

                // comportamento antigo, muito ineficiente. Não sei se faz sentido a pessoa alterar uma grade no pedido anterior e ela ficar selecionada
                //"Id da grade no snapshot do pedido" não lembro pra que é usado, mas acho que iam ter múltiplas versões de snapshot de uma grade.
                //está injetando o proxy de produtoGateway somente porque é a unica forma de obter o ProdutoGradeID, talvez vale testar se da resultado igual, performance de 2ms SQlite ao 200ms web Progress.
                ProdutoService produtoService = ProdutoServiceFactory.Make(
                snapshotId: itemPedido.ProdutoGradeSnapshotID.GetValueOrDefault(),
                empresaId: Sessao.sessao.EmpresaLogada.ID,
                representadaId: pedido.RepresentadaID);

                //Os itens do pedido por não conter todas as informações do produto, tanto para nome do produto quando a propria grade padrao do produto, preciso  "habilitar uma forma de obter isso"
                //fazer algo parecido com grade mobile?, porém tem algumas restrições que deveriam ser testadas primeiro: (coordadora, mock.evo, não encontrou produto null ex: produto grade [021625]/produto [009723])

                //por vir várias grades mandadas ao mesmo tempo, fica melhor obter uma vez o - nome e grade padrão - por pedido, ao invés de serem VÁRIAS por tipo de grade, conforme fosse encontrada

                //arquitetura :
                /*
                    - evitar fazer o carregamento do Produto grade por aqui, não tem como fake-lo, sempre vai gerar falha direta no LINQ princiapl.
                    - se precisa de alguma lógica que o PRODUTO GRADE tem, criar um POCO (comum C#) e aplicar aqui.
                    - Fim da Arquitetura
                 */
                string nomeDoProdutoAgregador = null;



                // nomeDoProdutoAgregador starts as null for each group and is filled on the first
                // item, so the aggregator name lookup runs at most once per group, as long as it
                // returns a non-null string.
                foreach (var item in itensDoGrupo)
                {
                    //resgatar a tabela preco
                    ModeloTabelaPreco modeloTabelaPreco = null;
                    if (tabelaPreco != null)
                    {
                        // The price is looked up for each item's own ProdutoID in the group's
                        // table, so items of one group can carry different table prices.
                        var precoDoProdutoNaTabela = produtoTabelaPrecoGateway.ObterPrecoDoProdutoNaTabela(item.ProdutoID, tabelaPreco.ID);
                        modeloTabelaPreco = new ModeloTabelaPreco(tabelaPreco.ID, tabelaPreco.Tipo, tabelaPreco.Acrescimo, tabelaPreco.Desconto, precoDoProdutoNaTabela, tabelaPreco.Nome);
                    }

                    // The product model is built from the item's stored data or from the loaded
                    // Produto, with the name and color coming from the group's ProdutoService.
                    var modeloProduto = ObterModeloProduto(obterUrlDaImagemDoProduto, item, produtoService);

                    // ObterNomeDoProdutoAgregador returns string.Empty instead of null when it
                    // finds nothing, so an empty result also ends further lookups for this group.
                    if (nomeDoProdutoAgregador == null)
                        nomeDoProdutoAgregador = ObterNomeDoProdutoAgregador(produtoGateway, item);

                    // Items with an ID of zero or less are new and get
                    // ModeloPedido.ProximoIdParaNovosItens; those same new items get a null
                    // precoProdutoTabela while saved items keep their stored ProdutoPrecoTabela.
                    // Quantity is always a plain decimal wrapped as GradeV3, and IPI and unit
                    // freight fall back to 0 when unset.
                    var modeloItemPedido = new ModeloItemPedido(
                        id: item.ID <= 0 ? ModeloPedido.ProximoIdParaNovosItens : item.ID,
                        pedidoId: item.PedidoID,
                        produto: modeloProduto,
                        tabelaPreco: modeloTabelaPreco,
                        cotacaoMoeda: item.CotacaoMoeda,
                        quantidade: new Quantidade(item.Quantidade, VersaoGrade.GradeV3),
                        descontosEAcrescimosDoVendedor: item.Descontos.ToArray(),
                        descontosDePromocao: ConverterPromocaoParaDescontoModelo(item.RegrasItemPedidoPromocao, promocaoGateway),
                        descontosDePolitica: ConverterPoliticasParaDescontoModelo(item.RegrasItemPedidoPolitica, politicaDeDescontosGateway),
                        grupoGradeIds: System.Array.Empty<Desconto>(),
                        moeda: item.ProdutoMoeda,
                        precoLiquidoCalculado: item.PrecoFinal,
                        ipi: item.ProdutoIPI.GetValueOrDefault(),
                        tipoIpi: item.ProdutoTipoIPI,
                        valorFreteUnitario: item.ValorFreteUnitario.GetValueOrDefault(),
                        temAcessoAoRecursoDeSaldoFlex: temAcessoAoRecursoDeSaldoFlex,
                        informacoesAdicionais: item.InformacoesAdicionais,
                        ordem: item.Ordem,
                        precoMinimo: item.PrecoMinimo,
                        temAcessoAoBetaDeCasasDecimais: temAcessoAoBetaDeCasasDecimais,
                        temAcessoAoRecursoDeConfiguracaoST: temAcessoAoRecursoDeConfiguracaoST,
                        aliquotaST: item.ST,
                        produtoGradeSnapshotId: item.ProdutoGradeSnapshotID,
                        grupoGrade: item.GrupoGrades,
                        configuracaoRentabilidade: configuracaoRentabilidade,
                        codigoDoProdutoAgregador: modeloProduto.Codigo,
                        nomeDoProdutoAgregador: nomeDoProdutoAgregador,
                        configuracaoIcmsSt: configuracaoICMSST,
                        clienteSuframa: null,
                        categoriaId: item.CategoriaId,
                        precoProdutoTabela: item.ID <= 0 ? (decimal?)null : item.ProdutoPrecoTabela
                    );

                    // Items are appended in group order and, within a group, in the original list
                    // order.
                    modeloItensPedido.Add(modeloItemPedido);
                }
            }
        }
        /// <summary>
        /// Resolves the aggregator product's name. A name stored on the item wins; otherwise the
        /// product is read through the gateway. Either aggregator id being absent, on the item or
        /// on its loaded Produto, returns string.Empty without a lookup.
        /// </summary>
        private static string ObterNomeDoProdutoAgregador(IProdutoGateway produtoGateway, ItemPedido itemPedido)
        {
            if (!string.IsNullOrWhiteSpace(itemPedido.ProdutoAgregadorNome))
                return itemPedido.ProdutoAgregadorNome;

            //nao deveria ter algum m2m que traz o produto agregador vinculado a grade ?
            if (!itemPedido.ProdutoAgregadorId.HasValue || !(itemPedido.Produto?.ProdutoAgregadorId).HasValue)
                return string.Empty;

            // The item's own aggregator id takes precedence over the loaded product's; the
            // trailing 0 only satisfies the int parameter, since the check above requires both ids
            // to be present.
            var produto = produtoGateway.BuscarPorID(itemPedido.ProdutoAgregadorId ?? itemPedido.Produto?.ProdutoAgregadorId ?? 0);

            return produto.Nome;
        }

        /// <summary>
        /// Builds the product model for one grade item in one of two ways. When ProdutoTipo is
        /// filled or no Produto is loaded, it uses the fields stored on the item and the stored
        /// image URL. Otherwise it takes table price, aggregator id, specific prices and
        /// observation from the loaded Produto and fetches the image URL anew. Both ways mark the
        /// product as "G" and GradeV3.
        /// </summary>
        private static ModeloProduto ObterModeloProduto(
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto,
            ItemPedido itemPedido,
            ProdutoService produtoService)
        {
            // A non-blank ProdutoTipo on the item decides which of the two ways below is used,
            // even when a Produto is also loaded.
            var precisaPegarNomeDoProdutoAgregadorAoInves = !string.IsNullOrWhiteSpace(itemPedido.ProdutoTipo);
            var produto = itemPedido.Produto;
            var produtoPossuiIdAgregador = produto != null;
            // With a loaded Produto the name comes from ProdutoService by that product's ID;
            // without one, the item's ProdutoNomeGrade is used directly.
            var nomeDoProduto = produtoPossuiIdAgregador ? produtoService.ObterNome(produto.ID) : itemPedido.ProdutoNomeGrade;

            //caso de produto de grade vindo do modelo web-apiv3 que não bate quando consultado no banco, modelo admin.
            if (string.IsNullOrWhiteSpace(nomeDoProduto))
                nomeDoProduto = itemPedido.ProdutoNomeGrade;

            // The color is read by the item's ProdutoID and only reaches the model in the first
            // way below; the second way passes null.
            var cor = produtoService.ObterCor(itemPedido.ProdutoID);
            string urlImagemPrincipal;

            // Either condition picks the stored-data way; for example, an item with ProdutoTipo
            // "G" and a loaded Produto still uses its stored image and prices.
            if (precisaPegarNomeDoProdutoAgregadorAoInves || produtoPossuiIdAgregador == false)
            {
                urlImagemPrincipal = itemPedido.ProdutoImagemPrincipal;

                return new ModeloProduto(
                    id: itemPedido.ProdutoID,
                    codigo: itemPedido.ProdutoCodigo,
                    nome: nomeDoProduto,
                    unidade: itemPedido.ProdutoUnidade,
                    multiplo: itemPedido.ProdutoMultiplo,
                    pesoDimensoesUnitario: itemPedido.ProdutoPesoDimensoesUnitario,
                    pesoBruto: itemPedido.ProdutoPesoBruto,
                    ipi: itemPedido.ProdutoIPI,
                    tipoIpi: itemPedido.ProdutoTipoIPI,
                    aliquotaST: itemPedido.ST,
                    altura: itemPedido.ProdutoAltura,
                    largura: itemPedido.ProdutoLargura,
                    comprimento: itemPedido.ProdutoComprimento,
                    precoTabela: itemPedido.ProdutoPrecoTabelaPadrao,
                    saldoEstoque: itemPedido.Produto?.SaldoEstoque ?? 0,
                    tipo: "G",
                    produtoAgregadorId: itemPedido.ProdutoAgregadorId,
                    precosEspecificos: itemPedido.ProdutoPrecosEspecificos,
                    observacao: produto?.Observacao,
                    versaoGrade: VersaoGrade.GradeV3,
                    urlImagemPrincipal: urlImagemPrincipal,
                    corHtml: cor);
            }
            else
            {
                // Only this way calls the image use case, using the session company and the item's
                // ProdutoID, so each such item costs one lookup.
                urlImagemPrincipal = obterUrlDaImagemDoProduto.Executar(Sessao.sessao.EmpresaLogada.ID, itemPedido.ProdutoID);

                return new ModeloProduto(
                        id: itemPedido.ProdutoID,
                        codigo: itemPedido.ProdutoCodigo,
                        nome: nomeDoProduto,
                        unidade: itemPedido.ProdutoUnidade,
                        multiplo: itemPedido.ProdutoMultiplo,
                        pesoDimensoesUnitario: itemPedido.ProdutoPesoDimensoesUnitario,
                        pesoBruto: itemPedido.ProdutoPesoBruto,
                        ipi: itemPedido.ProdutoIPI,
                        tipoIpi: itemPedido.ProdutoTipoIPI,
                        aliquotaST: itemPedido.ST,
                        altura: itemPedido.ProdutoAltura,
                        largura: itemPedido.ProdutoLargura,
                        comprimento: itemPedido.ProdutoComprimento,
                        precoTabela: produto.PrecoTabela,
                        saldoEstoque: itemPedido.Produto?.SaldoEstoque ?? 0,
                        tipo: "G",
                        produtoAgregadorId: produto.ProdutoAgregadorId,
                        precosEspecificos: produto.PrecosEspecificos,
                        observacao: produto.Observacao,
                        versaoGrade: VersaoGrade.GradeV3,
                        urlImagemPrincipal: urlImagemPrincipal,
                        corHtml: null);
            }
        }

        /// <summary>
        /// cria um objeto de produto para o front manter as informações que ele precisa.
        /// </summary>
        public static ModeloProduto CriarModeloProduto(Produto produto)
        {
            // Maps a Produto field by field; a null stock balance becomes 0, and image URL and
            // color are left null so the caller can set them.
            return new ModeloProduto(id: produto.ID,
                codigo: produto.Codigo,
                nome: produto.Nome,
                unidade: produto.Unidade,
                multiplo: produto.Multiplo,
                pesoDimensoesUnitario: produto.PesoDimensoesUnitario,
                pesoBruto: produto.PesoBruto,
                ipi: produto.IPI,
                tipoIpi: produto.TipoIPI,
                aliquotaST: produto.ST,
                altura: produto.Altura,
                largura: produto.Largura,
                comprimento: produto.Comprimento,
                precoTabela: produto.PrecoTabela,
                saldoEstoque: produto.SaldoEstoque ?? 0,
                tipo: produto.Tipo,
                produtoAgregadorId: produto.ProdutoAgregadorId,
                precosEspecificos: produto.PrecosEspecificos,
                observacao: produto.Observacao,
                versaoGrade: produto.VersaoGrade,
                urlImagemPrincipal: null,
                corHtml: null);
        }

        /// <summary>
        /// Builds a table model priced for the given product id in the given table. The name is
        /// always "Tabela Padrão" instead of the table's own Nome, and tabelaPreco must not be null
        /// because its fields are read directly.
        /// </summary>
        public static ModeloTabelaPreco ObterModeloTabelaPreco(
            IProdutoTabelaPrecoGateway tabelaPrecoGateway,
            ITabelaPreco tabelaPreco,
            int produtoAgregadorId)
        {
            // The price lookup takes product id first and table id second, the same order used by
            // the other callers in this file.
            var precoDoProdutoNaTabela = tabelaPrecoGateway.ObterPrecoDoProdutoNaTabela(produtoAgregadorId, tabelaPreco.ID);
            var modeloTabelaPreco = new ModeloTabelaPreco(
                tabelaPreco.ID,
                tabelaPreco.Tipo,
                tabelaPreco.Acrescimo,
                tabelaPreco.Desconto,
                precoDoProdutoNaTabela,
                "Tabela Padrão");
            return modeloTabelaPreco;
        }

        /// <summary>
        /// Builds the SQLite gateways for the logged-in company and defers to the overload below.
        /// </summary>
        public static ModeloTabelaPreco ObterModeloTabelaPreco(int tabelaPrecoId, int produtoId)
        {
            var tabelaPrecoGateway = TabelaPrecoSQLiteGatewayFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var tabelaPrecoProdutoGateway = ProdutoTabelaPrecoGatewaySQLiteFactory.Make();

            return ObterModeloTabelaPreco(
                tabelaPrecoGateway,
                tabelaPrecoProdutoGateway,
                tabelaPrecoId,
                produtoId);
        }

        /// <summary>
        /// Looks up the table by id and the product's price in it, then combines both into one
        /// model named after the table. The table lookup result is used without a null check, so
        /// tabelaPrecoId must exist.
        /// </summary>
        public static ModeloTabelaPreco ObterModeloTabelaPreco(
            ITabelaPrecoGateway tabelaPrecoGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            int tabelaPrecoId,
            int produtoId)
        {
            var tabelaPreco = tabelaPrecoGateway.ObterPorID(tabelaPrecoId);
            var precoDoProdutoNaTabela = produtoTabelaPrecoGateway.ObterPrecoDoProdutoNaTabela(produtoId, tabelaPrecoId);
            var modeloTabelaPreco = new
                ModeloTabelaPreco(
                tabelaPreco.ID,
                tabelaPreco.Tipo,
                tabelaPreco.Acrescimo,
                tabelaPreco.Desconto,
                precoDoProdutoNaTabela,
                tabelaPreco.Nome);

            return modeloTabelaPreco;
        }

        /// <summary>
        /// Converts items with no grade group one by one and appends each to modeloItensPedido. Any
        /// exception is logged with the diagnostics collected so far and rethrown, so the caller
        /// still sees the original failure.
        /// </summary>
        private static void ConverterParaItemPedidoSimples(
            Pedido pedido,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoST,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            bool temAcessoAoBetaDeCasasDecimais,
            IEnumerable<ItemPedido> itensPedidoSimples,
            List<ModeloItemPedido> modeloItensPedido,
            ModeloConfiguracaoRentabilidade configuracaoRentabilidade,
            ITabelaPrecoGateway tabelaPrecoGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            IPromocaoGateway promocaoGateway)
        {
            // Holds the item being converted so the catch block can report whether it, or its
            // Produto, was null when the failure happened.
            ItemPedido itemPedido = null;
            // One dictionary is shared by every item and handed to the discount converters, so the
            // flags they add build up over the whole loop and are all logged together on failure.
            var dicionarioDeErros = new Dictionary<string, string>();
            try
            {
                foreach (var item in itensPedidoSimples)
                {
                    itemPedido = item;

                    // Unlike the grade V3 pass, the quantity honors the item's VersaoGrade, so a
                    // V2 item gets its per-grade quantities from QuantidadeGradeString.
                    var quantidade = ObterQuantidade(item.Quantidade, item.QuantidadeGradeString, item.VersaoGrade);
                    // ICMS-ST is resolved per item here, from each item's own configuration id and
                    // NCM.
                    var configuracaoICMSST = ObterConfiguracaoIcmsStModelo(
                        itemPedido,
                        pedido.ClienteEstado,
                        pedido.Cliente?.ExcecaoFiscalID);

                    //repactuar durante a conversão de pedido-banco para pedido-modelo está fora de questão pois é uma regra da nova struct.
                    //a antiga struct que era baseada por [ID] não tem como aferir o que foi alterado e ao invés disso, remove tudo e adiciona de novo.
                    //mesmo quando o evento de alterarQuantidade ocorre e a produt.struct altera, ela não tem como invalidar o código anterior

                    var modeloProduto = new ModeloProduto(
                        id: item.ProdutoID,
                        codigo: item.ProdutoCodigo,
                        nome: item.ProdutoNome,
                        unidade: item.Produto?.Unidade,
                        multiplo: item.ProdutoMultiplo,
                        pesoDimensoesUnitario: item.ProdutoPesoDimensoesUnitario,
                        pesoBruto: item.ProdutoPesoBruto,
                        ipi: item.ProdutoIPI,
                        tipoIpi: item.ProdutoTipoIPI,
                        aliquotaST: item.ST,
                        altura: item.ProdutoAltura,
                        largura: item.ProdutoLargura,
                        comprimento: item.ProdutoComprimento,
                        precoTabela: item.ProdutoPrecoTabelaPadrao,
                        saldoEstoque: item.ProdutoSaldoEstoqueAjustado,
                        tipo: "S",
                        produtoAgregadorId: item.ProdutoAgregadorId,
                        precosEspecificos: item.ProdutoPrecosEspecificos,
                        observacao: item.Produto?.Observacao,
                        versaoGrade: item.VersaoGrade);

                    // The table is read from the gateway once per item, even when several items
                    // share a table.
                    var tabelaPreco = ObterModeloTabelaPreco(
                        tabelaPrecoGateway,
                        produtoTabelaPrecoGateway,
                        item.TabelaPrecoID,
                        item.ProdutoID);

                    // New items (ID zero or less) carry no stored table price; saved items keep
                    // ProdutoPrecoTabela.
                    var precoProdutoTabela = item.ID <= 0 ? (decimal?)null : item.ProdutoPrecoTabela;

                    // Here only an ID of exactly zero receives ProximoIdParaNovosItens. Aggregator
                    // code and name are null because simple items have no grade group, and IPI and
                    // freight fall back to 0 when unset.
                    var modeloItemPedido = new ModeloItemPedido(
                        id: item.ID == 0 ? ModeloPedido.ProximoIdParaNovosItens : item.ID,
                        pedidoId: item.PedidoID,
                        produto: modeloProduto,
                        tabelaPreco: tabelaPreco,
                        cotacaoMoeda: item.CotacaoMoeda,
                        quantidade: quantidade,
                        descontosEAcrescimosDoVendedor: item.Descontos.ToArray(),
                        descontosDePromocao: ConverterPromocaoParaDescontoModelo(item.RegrasItemPedidoPromocao, promocaoGateway, dicionarioDeErros),
                        descontosDePolitica: ConverterPoliticasParaDescontoModelo(item.RegrasItemPedidoPolitica, politicaDeDescontosGateway, dicionarioDeErros),
                        grupoGradeIds: System.Array.Empty<Desconto>(),
                        moeda: item.ProdutoMoeda,
                        precoLiquidoCalculado: item.PrecoFinal,
                        ipi: item.ProdutoIPI ?? 0,
                        tipoIpi: item.ProdutoTipoIPI,
                        valorFreteUnitario: item.ValorFreteUnitario ?? 0,
                        temAcessoAoRecursoDeSaldoFlex: temAcessoAoRecursoDeSaldoFlex,
                        informacoesAdicionais: item.InformacoesAdicionais,
                        ordem: item.Ordem,
                        precoMinimo: item.PrecoMinimo,
                        temAcessoAoBetaDeCasasDecimais: temAcessoAoBetaDeCasasDecimais,
                        temAcessoAoRecursoDeConfiguracaoST: temAcessoAoRecursoDeConfiguracaoST,
                        aliquotaST: item.ST,
                        produtoGradeSnapshotId: item.ProdutoGradeSnapshotID,
                        grupoGrade: item.GrupoGrades,
                        configuracaoRentabilidade: configuracaoRentabilidade,
                        codigoDoProdutoAgregador: null,
                        nomeDoProdutoAgregador: null,
                        configuracaoIcmsSt: configuracaoICMSST,
                        clienteSuframa: null,
                        categoriaId: item.CategoriaId,
                        precoProdutoTabela: precoProdutoTabela);

                    modeloItensPedido.Add(modeloItemPedido);
                }
            }
            catch (System.Exception exception)
            {
                // Both flags are added next to whatever the discount converters already recorded,
                // to tell a null item apart from an item with no loaded Produto.
                dicionarioDeErros.Add("itemPedido nulo?", $"{(itemPedido == null)}");
                dicionarioDeErros.Add("itemPedido.Produto nulo?", $"{(itemPedido?.Produto == null)}");

                DevLogGateway.LogarErro(exception, dicionarioDeErros);

                // throw; rethrows the same exception with its original stack trace after logging.
                throw;
            }
        }

        /// <summary>
        /// Returns null without calling the gateway when there is no aggregator id.
        /// </summary>
        public static Produto ObterProdutoAgregador(int? produtoAgregadorId, IProdutoGateway produtoGateway)

        {
            if (!produtoAgregadorId.HasValue)
                return null;

            return produtoGateway.BuscarPorID(produtoAgregadorId.Value);
        }

        /// <summary>
        /// Turns the policy rules of an item into Desconto models. When a rule arrives without its
        /// RegraDeDesconto or without that rule's Politica, they are fetched by id through the
        /// gateway, and each such gap is also flagged in dicionarioDeErros when one is given. The
        /// output array has one entry per input rule, in the same order.
        /// </summary>
        public static Desconto[] ConverterPoliticasParaDescontoModelo(
            IEnumerable<IRegraItemPedido> regraDescontos,
            IPoliticaDeDescontosGateway politicaGateway,
            Dictionary<string, string> dicionarioDeErros = null)
        {
            // The flag is written before ToList runs, so the logged diagnostics show the cause
            // when regraDescontos is null.
            if (regraDescontos == null)
                dicionarioDeErros?.Add("regraDescontos nulo?", "True");

            // Copying to a list first gives the count used to size the array and lets the loop
            // read entries by index.
            var listaRegraDescontos = regraDescontos.ToList();
            var regrasConvertidas = new Desconto[listaRegraDescontos.Count];

            for (var i = 0; i < listaRegraDescontos.Count; i++)
            {
                var regra = listaRegraDescontos.ElementAtOrDefault(i);

                if (regra == null)
                    dicionarioDeErros?.Add("regra nulo?", "True");

                // The fetched rule is written back into regra.Regra so the checks and the mapping
                // below read it like a rule that came already loaded.
                if (regra.Regra == null)
                {
                    if (politicaGateway == null)
                        dicionarioDeErros?.Add("politicaGateway nulo?", "True");

                    //Em algumas condições o regrasItemPedidoPolitica.Regra fica NULO (nao encontrei qual), pedindo aqui para trazer a regra do id caso nao tenha vindo diretamente..
                    regra.Regra = politicaGateway.ObterRegraDeDescontoPorId(regra.RegraID);
                }

                if (regra.Regra == null)
                    dicionarioDeErros?.Add("regra.Regra nulo?", "True");

                // This runs both when the rule has no Politica and when the rule itself is still
                // missing after the fetch above.
                if (regra.Regra?.Politica == null)
                {
                    //Em algumas condições o regrasItemPedidoPolitica.Politica fica NULO (nao encontrei qual), pedindo aqui para trazer a regra do id caso nao tenha vindo diretamente..                                                                                                                        /// Isso já ta caindo na condição de uma consulta que pode falhar caso de uma regra com politica deletarem, resultando em falha, esta é a forma asegurar a execução da coordenadora
                    var politica = politicaGateway.ObterPoliticaDeDescontoPorId(regra.Regra.PoliticaId);
                    // The fetched policy is attached only when found; when it is not found, only
                    // the diagnostic flag is recorded.
                    if (politica != null)
                        regra.Regra.Politica = politica;
                    else
                        dicionarioDeErros?.Add("regra.Regra?.Politica nulo?", "True");
                }

                // Arguments in order: rule id, policy id, policy name, applied discount taken from
                // the item's rule, suggested, maximum, editable, applicable-to-promotions,
                // saldo-flex flag, filter JSON and the policy's representada.
                regrasConvertidas[i] = new Desconto(
                                regra.RegraID,
                                regra.Regra.PoliticaId,
                                regra.Regra.Politica.Nome,
                                regra.Desconto,
                                regra.Regra.DescontoSugerido,
                                regra.Regra.DescontoMaximo,
                                regra.Regra.Editavel,
                                regra.Regra.AplicavelAPromocoes,
                                regra.Regra.MovimentaSaldoFlex,
                                regra.Regra.FiltroJson,
                                regra.Regra.Politica.RepresentadaId
                                );
            }

            return regrasConvertidas;
        }

        /// <summary>
        /// Same flow as the policy converter, but for promotion rules: a missing rule is fetched
        /// through IPromocaoGateway, while a missing Politica is only flagged and not fetched.
        /// </summary>
        public static Desconto[] ConverterPromocaoParaDescontoModelo(
            IEnumerable<IRegraItemPedido> regraDescontos,
            IPromocaoGateway promocaoGateway,
            Dictionary<string, string> dicionarioDeErros = null)
        {
            if (regraDescontos == null)
                dicionarioDeErros?.Add("regraDescontos nulo?", "True");

            var listaRegraDescontos = regraDescontos.ToList();
            var regrasConvertidas = new Desconto[listaRegraDescontos.Count];

            for (var i = 0; i < listaRegraDescontos.Count; i++)
            {
                var regra = listaRegraDescontos.ElementAtOrDefault(i);

                if (regra == null)
                    dicionarioDeErros?.Add("regra nulo?", "True");

                // The promotion gateway only supplies the rule; its Politica must already be
                // present on what comes back.
                if (regra.Regra == null)
                {
                    if (promocaoGateway == null)
                        dicionarioDeErros?.Add("promocaoGateway nulo?", "True");

                    //Em algumas condições o regrasItemPedidoPolitica.Regra fica NULO, pedindo aqui para trazer a regra do id caso nao tenha vindo diretamente..
                    regra.Regra = promocaoGateway.ObterRegraDeDescontoPorId(regra.RegraID);
                }

                if (regra.Regra == null)
                    dicionarioDeErros?.Add("regra.Regra nulo?", "True");

                // Only recorded for diagnostics; nothing tries to load the promotion's policy.
                if (regra.Regra?.Politica == null)
                    dicionarioDeErros?.Add("regra.Regra?.Politica nulo?", "True");

                // Promotion discounts use the suggested discount as both suggested and maximum,
                // always mark themselves applicable to promotions, never move saldo flex and carry
                // no filter JSON.
                regrasConvertidas[i] = new Desconto(
                                regra.RegraID,
                                regra.Regra.PoliticaId,
                                regra.Regra.Politica.Nome,
                                regra.Desconto,
                                regra.Regra.DescontoSugerido,
                                regra.Regra.DescontoSugerido,
                                regra.Regra.Editavel,
                                true,
                                false,
                                null,
                                regra.Regra.Politica.RepresentadaId
                                );
            }

            return regrasConvertidas;
        }

        /// <summary>
        /// Atenção: com repactuação, não usar estre método
        /// </summary>
        /// <returns>Modelo de Desconto</returns>
        public static Desconto[] ConverterPromocaoParaDescontoModelo(IEnumerable<IRegraItemPedido> regraDescontos)
        {
            // Older short form that keeps only rule id and applied discount, with the flag fixed
            // to false; the sequence is enumerated again by Count() and ElementAt at each step.
            var regrasConvertidas = new Desconto[regraDescontos.Count()];
            for (int rr = 0; rr < regraDescontos.Count(); rr++)
            {
                IRegraItemPedido regraItem = regraDescontos.ElementAt(rr);

                regrasConvertidas[rr] = new Desconto
                    (regraItem.RegraID, regraItem.Desconto, false);
            }
            return regrasConvertidas;
        }

        /// <summary>
        /// Resolves the ICMS-ST configuration for one item through the session company's use case
        /// and converts it to the model, or returns null when the use case finds none.
        /// </summary>
        private static ConfiguracaoIcmsSt? ObterConfiguracaoIcmsStModelo(ItemPedido itemPedido, string clienteEstado,
            int? excessaoFicalId)
        {
            // The item's NCM id becomes 0 when unset before it reaches the use case, together with
            // the item's configuration id, the client state and the tax exception.
            var configuracaoICMSST = ObterConfiguracaoICMSSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID).Executar(
                itemPedido.ConfiguracaoICMSSTID,
                itemPedido.ProdutoNcmId.GetValueOrDefault(),
                clienteEstado, excessaoFicalId);

            return configuracaoICMSST == null ? (ConfiguracaoIcmsSt?)null : ConverterParaConfiguracaoIcmsStModelo(configuracaoICMSST);
        }

        /// <summary>
        /// Extension that writes an order model back into a Pedido. When no Pedido is passed it is
        /// loaded by the model's Id. Header totals, representada and profitability are copied, the
        /// items are rebuilt from the model, and stored items missing from the model are kept but
        /// flagged Excluido, so AlterarItens gets both the current items and those to delete.
        /// </summary>
        public static Pedido ConverterDoModeloParaPedido(this ModeloPedido modeloPedido, Pedido pedido = null)
        {
            // Stays null until the order is in hand, so the catch block can tell a failed load
            // from a failure later on.
            Pedido pedidoDoBancoDeDados = null;
            try
            {
                if (pedido == null)
                    pedido = Pedido.BuscarPedidoPorID(modeloPedido.Id);

                pedidoDoBancoDeDados = pedido;

                // Only these header fields are copied here; client, payment, freight carrier and
                // address are handled by the overload that also takes the additional information.
                pedido.ValorFrete = modeloPedido.ValorFrete;
                pedido.Total = modeloPedido.ValorTotal;
                pedido.Rentabilidade = (int)modeloPedido.Rentabilidade;
                pedido.RepresentadaID = modeloPedido.Representada.Id;
                pedido.RepresentadaNomeFantasia = modeloPedido.Representada.NomeFantasia;
                pedido.RepresentadaRazaoSocial = modeloPedido.Representada.RazaoSocial;
                pedido.ConfiguracaoRentabilidadeID = modeloPedido.ConfiguracaoRentabilidade?.Id;

                // ToList forces the lazy item conversion, and with it the per-item image lookups,
                // to run once here.
                var itensPedido = ConverterDoModeloParaItemPedido(modeloPedido).ToList();

                // Except with ItemPedidoComparer keeps the stored items that have no match in the
                // rebuilt list; for example stored items 10, 11 and 12 against rebuilt 10 and 12
                // leave 11 to be flagged.
                var itensASeremRemovidosDoPedido = pedido.Itens.Except(itensPedido, new ItemPedidoComparer()).ToList();
                itensASeremRemovidosDoPedido.ForEach(x => x.Excluido = true);

                // Flagged items are appended after the rebuilt ones, so AlterarItens sees removals
                // together with the current items.
                itensPedido.AddRange(itensASeremRemovidosDoPedido);
                pedido.AlterarItens(itensPedido);
                // TotalSaldoFlex is replaced only when at least one model item has saldo flex;
                // otherwise the stored total stays as it was.
                if (modeloPedido.Itens.Any(i => i.PossuiSaldoFlex))
                    pedido.TotalSaldoFlex = modeloPedido.TotalSaldoFlex;

                return pedido;
            }
            catch (System.Exception exception)
            {
                // Each diagnostic is written so that it works even when modeloPedido is null,
                // using the null-conditional Id.
                var dictionary = new Dictionary<string, string>();
                dictionary.Add("modeloPedido nulo?", $"{(modeloPedido == null)}" );
                dictionary.Add("modeloPedido.Id", $"{modeloPedido?.Id}");
                dictionary.Add("pedido nulo?", $"{(pedidoDoBancoDeDados == null)}");


                DevLogGateway.LogarErro(exception, dictionary);
                // Rethrows the original exception after logging, keeping its stack trace.
                throw;
            }
        }

        /// <summary>
        /// Full save path: always loads the order by the model's Id, then copies client, contact,
        /// payment, freight, carrier, address, notes and totals from the model and the additional
        /// information. Items are then rebuilt the same way as in the extension overload, with
        /// removed items flagged Excluido.
        /// </summary>
        public static Pedido ConverterDoModeloParaPedido(ModeloPedido modeloPedido, ModeloPedidoInformacoesAdicionais modeloPedidoInformacoesAdicionais)
        {
            Pedido pedidoDoBancoDeDados = null;
            try
            {
                // No Pedido can be passed in here, so the model's Id must refer to a stored order.
                var pedido = Pedido.BuscarPedidoPorID(modeloPedido.Id);
                pedidoDoBancoDeDados = pedido;
                pedido.EmpresaID = modeloPedido.EmpresaId;
                pedido.CriadorID = modeloPedido.CriadorId;
                pedido.RepresentadaID = modeloPedido.Representada.Id;
                pedido.RepresentadaNomeFantasia = modeloPedido.Representada.NomeFantasia;
                pedido.RepresentadaRazaoSocial = modeloPedido.Representada.RazaoSocial;
                pedido.Origem = modeloPedidoInformacoesAdicionais.Origem;
                var cliente = modeloPedido.Cliente;
                pedido.ClienteID = cliente.Id;
                pedido.ContatoNome = cliente.Nome;
                pedido.ClienteNomeFantasia = cliente.NomeFantasia;
                pedido.ClienteRazaoSocial = cliente.RazaoSocial;
                pedido.ClienteTipoPessoa = cliente.Tipo;
                pedido.ClienteSuframa = cliente.Suframa;
                pedido.ClienteEstado = cliente.Estado;
                pedido.ClienteCNPJ = modeloPedidoInformacoesAdicionais.ClienteCNPJ;
                pedido.ConfiguracaoRentabilidadeID = modeloPedido.ConfiguracaoRentabilidade?.Id;
                pedido.Rentabilidade = (int)modeloPedido.Rentabilidade;
                pedido.DataEmissao = modeloPedidoInformacoesAdicionais.DataEmissao;
                pedido.TipoPedidoId = modeloPedidoInformacoesAdicionais.TipoPedidoId;
                pedido.ContatoID = modeloPedidoInformacoesAdicionais.ContatoId;
                pedido.ContatoNome = modeloPedidoInformacoesAdicionais.ContatoNome;
                pedido.FormaPagamentoID = modeloPedidoInformacoesAdicionais.FormaPagamentoId;
                pedido.CondicaoPagamentoID = modeloPedido.CondicaoPagamentoId;
                pedido.CondicaoPagamento = modeloPedidoInformacoesAdicionais.CondicaoPagamento;
                pedido.ValorFrete = modeloPedido.ValorFrete;
                pedido.TransportadoraID = modeloPedido.TransportadoraId;
                pedido.TransportadoraNome = modeloPedidoInformacoesAdicionais.TransportadoraNome;

                // The delivery address fields are overwritten only when the model's address has an
                // Id; otherwise the order keeps its stored delivery address.
                if (modeloPedido.EnderecoEntrega.Id != null)
                {
                    pedido.EnderecoEntregaId = modeloPedido.EnderecoEntrega.Id;
                    pedido.EnderecoEntregaEndereco = modeloPedido.EnderecoEntrega.Endereco;
                    pedido.EnderecoEntregaCep = modeloPedido.EnderecoEntrega.Cep;
                    pedido.EnderecoEntregaBairro = modeloPedido.EnderecoEntrega.Bairro;
                    pedido.EnderecoEntregaComplemento = modeloPedido.EnderecoEntrega.Complemento;
                    pedido.EnderecoEntregaCidade = modeloPedido.EnderecoEntrega.Cidade;
                    pedido.EnderecoEntregaNumero = modeloPedido.EnderecoEntrega.Numero;
                    pedido.EnderecoEntregaEstado = modeloPedido.EnderecoEntrega.Estado;
                }

                pedido.InformacoesAdicionais = modeloPedidoInformacoesAdicionais.InformacoesAdicionais;
                pedido.Total = modeloPedido.ValorTotal;
                // Rebuilt after the header so AlterarItens runs on an order whose header fields
                // are already updated.
                var itensPedido = ConverterDoModeloParaItemPedido(modeloPedido).ToList();

                // Stored items not matched by ItemPedidoComparer in the rebuilt list are kept and
                // flagged for deletion instead of being dropped.
                var itensASeremRemovidosDoPedido = pedido.Itens.Except(itensPedido, new ItemPedidoComparer()).ToList();
                itensASeremRemovidosDoPedido.ForEach(x =>
                {
                    x.Excluido = true;
                });

                itensPedido.AddRange(itensASeremRemovidosDoPedido);
                pedido.AlterarItens(itensPedido);
                // As in the other overload, the saldo-flex total changes only when some model item
                // carries saldo flex.
                if (modeloPedido.Itens.Any(i => i.PossuiSaldoFlex))
                    pedido.TotalSaldoFlex = modeloPedido.TotalSaldoFlex;


                return pedido;
            }
            catch (System.Exception exception)
            {
                // Same diagnostics as the extension overload: whether the model was null, its Id,
                // and whether the stored order was loaded.
                var dictionary = new Dictionary<string, string>();
                dictionary.Add("modeloPedido nulo?", $"{(modeloPedido == null)}");
                dictionary.Add("modeloPedido.Id", $"{modeloPedido?.Id}");
                dictionary.Add("pedido nulo?", $"{(pedidoDoBancoDeDados == null)}");


                DevLogGateway.LogarErro(exception, dictionary);
                throw;
            }
        }

        /// <summary>
        /// Gateway para carregar a imagem principal, segue a da Coordenadora
        /// </summary>
        private static IEnumerable<ItemPedido> ConverterDoModeloParaItemPedido(ModeloPedido modeloPedido)
        {
            // One image use case instance is shared by every item of the order.
            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();
            // Select is deferred, so the conversion and its image lookups run each time the result
            // is enumerated; the callers above enumerate it once through ToList.
            return modeloPedido.Itens.Select(item => ConverterDoModeloParaItemPedido(item, modeloPedido.EmpresaId, obterUrlDaImagemDoProduto));
        }

        /// <summary>
        /// Extension that rebuilds a persisted item from one item model, including a fresh image
        /// URL, the policy rules as structs and the promotion rules as RegraItemPedido objects.
        /// </summary>
        public static ItemPedido ConverterDoModeloParaItemPedido(this ModeloItemPedido modeloItemPedido, int empresaId, IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto)
        {
            // Called for every item converted, so each conversion fetches the product image once.
            var imagemPrincipal = obterUrlDaImagemDoProduto.Executar(empresaId, modeloItemPedido.ProdutoId);
            // ProdutoNome takes the aggregator name when the model's product has an aggregator id
            // and the item's own name otherwise, while ProdutoNomeGrade always keeps the item's
            // own name. TotalSaldoFlex is set only when the item has saldo flex.
            var itemPedido = new ItemPedido
            {
                ID = modeloItemPedido.Id,
                PedidoID = modeloItemPedido.PedidoId,
                EmpresaID = empresaId,
                Ordem = modeloItemPedido.Ordem,
                TabelaPrecoID = modeloItemPedido.TabelaPrecoId,
                ProdutoPrecoTabela = modeloItemPedido.ProdutoPrecoTabela,
                PrecoFinal = modeloItemPedido.PrecoLiquidoCalculado,
                Quantidade = modeloItemPedido.QuantidadeCalculada,
                QuantidadeGradeString = modeloItemPedido.Quantidade.QuantidadeGradeString,
                ProdutoID = modeloItemPedido.ProdutoId,
                ProdutoAgregadorId = modeloItemPedido.Produto.ProdutoAgregadorId,
                ProdutoMoeda = modeloItemPedido.Moeda,
                CotacaoMoeda = modeloItemPedido.CotacaoMoeda,
                ProdutoTipoIPI = modeloItemPedido.TipoIpi,
                ProdutoIPI = modeloItemPedido.Ipi,
                ST = modeloItemPedido.AliquotaST,
                Descontos = modeloItemPedido.DescontosEAcrescimosDoVendedor.ToList(),
                ProdutoPesoBruto = modeloItemPedido.ProdutoPesoBruto,
                ProdutoPesoDimensoesUnitario = modeloItemPedido.PesoDimensoesUnitario,
                ProdutoMultiplo = modeloItemPedido.ProdutoMultiploParaConversao,
                ValorFreteUnitario = modeloItemPedido.ValorFreteUnitario,
                InformacoesAdicionais = modeloItemPedido.InformacoesAdicionais,
                PrecoMinimo = modeloItemPedido.PrecoMinimo,
                ProdutoCodigo = modeloItemPedido.ProdutoCodigo,
                ProdutoNome = modeloItemPedido.Produto.ProdutoAgregadorId is null ? modeloItemPedido.ProdutoNome : modeloItemPedido.ProdutoAgregadorNome,
                RegrasItemPedidoPolitica = ConverterDescontoParaItemPedido(modeloItemPedido.DescontosDePolitica.ToArray(), modeloItemPedido.PedidoId, modeloItemPedido.Id, empresaId),
                ConfiguracaoICMSSTID = modeloItemPedido.ConfiguracaoIcmsSt?.Id,
                ProdutoGradeSnapshotID = modeloItemPedido.ProdutoGradeSnapshotID,
                GrupoGrades = modeloItemPedido.GrupoGrade,
                ProdutoAltura = modeloItemPedido.Produto.Altura,
                ProdutoLargura = modeloItemPedido.Produto.Largura,
                ProdutoComprimento = modeloItemPedido.Produto.Comprimento,
                ProdutoAgregadorNome = modeloItemPedido.ProdutoAgregadorNome,
                ProdutoAgregadorCodigo = modeloItemPedido.ProdutoAgregadorCodigo,
                ProdutoNomeGrade = modeloItemPedido.ProdutoNome,

                ProdutoAgregadorImagemPrincipal = string.Empty,
                ProdutoImagemPrincipal = imagemPrincipal,
                ProdutoTipo = modeloItemPedido.Produto.Tipo,
                ProdutoPrecoTabelaPadrao = modeloItemPedido.Produto.PrecoTabela,
                ProdutoUnidade = modeloItemPedido.Produto.Unidade,
                ProdutoPrecosEspecificos = modeloItemPedido.Produto.PrecosEspecificos,
                TotalSaldoFlex = modeloItemPedido.PossuiSaldoFlex ? modeloItemPedido.SaldoFlex : null,
            };

            var regrasItemPedidoPromocao = new List<RegraItemPedido>();
            // Promotion rules keep only the applied discount and the rule id; the rest of each
            // promotion's data is not carried over.
            foreach (var promocao in modeloItemPedido.DescontosDePromocao)
            {
                regrasItemPedidoPromocao.Add(new RegraItemPedido()
                {
                    Desconto = promocao.DescontoAplicado,
                    RegraID = promocao.RegraId,
                });
            }
            itemPedido.RegrasItemPedidoPromocao = regrasItemPedidoPromocao;

            //caso de GradeV2, nao sei se deveria ser necessario usar o ID, mas pra não bagunçar o quarto, deixo ele aqui.
            if (modeloItemPedido.Quantidade.VersaoGrade == VersaoGrade.GradeV2)
                itemPedido.QuantidadeGradeString = modeloItemPedido.Quantidade.QuantidadeGradeString;

            return itemPedido;
        }

        /// <summary>
        /// Builds a single item for a grade V3 group out of the order model. Products of other
        /// grade versions go to the per-item overload above. For V3 the group's items are merged:
        /// quantities and unit freights are summed, and table, table price, net price and discount
        /// rules come from the group's first item.
        /// </summary>
        public static ItemPedido ConverterDoModeloParaItemPedido(
            ModeloPedido modeloPedido,
            ModeloItemPedido modeloItemPedido,
            int empresaId,
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto)
        {
            // Anything that is not GradeV3, including products with no grade, is converted
            // one-to-one.
            if (modeloItemPedido.Produto.VersaoGrade != VersaoGrade.GradeV3)
                return ConverterDoModeloParaItemPedido(modeloItemPedido, empresaId, obterUrlDaImagemDoProduto);

            // The group is looked up by the given item's GrupoGrade, so any item of the group
            // produces the same merged quantity.
            var itensMesmaGrade = modeloPedido.ItensDeGrade(modeloItemPedido.GrupoGrade);
            // An empty group returns null instead of an item, and callers must allow for that.
            if (!itensMesmaGrade.Any())
                return null;

            // The first item of the group supplies table, price, policy rules and promotion rules
            // for the whole merged item.
            var primeiroItem = itensMesmaGrade.FirstOrDefault();

            // Quantity is the sum of the group's calculated quantities, for example 2, 3 and 5
            // giving 10. Unit freight is likewise summed, and the net price is the model's average
            // for the first item. Both image fields are left empty.
            var itemPedido = new ItemPedido
            {
                ID = modeloItemPedido.Id,
                PedidoID = modeloItemPedido.PedidoId,
                EmpresaID = empresaId,
                Ordem = modeloItemPedido.Ordem,
                TabelaPrecoID = primeiroItem.TabelaPrecoId,
                ProdutoPrecoTabela = primeiroItem.ProdutoPrecoTabela,
                PrecoFinal = modeloPedido.PrecoLiquidoMedioDoItem(primeiroItem),
                Quantidade = itensMesmaGrade.Sum(i => i.QuantidadeCalculada),
                ProdutoID = modeloItemPedido.ProdutoId,
                ProdutoAgregadorId = modeloItemPedido.Produto.ProdutoAgregadorId,
                ProdutoMoeda = modeloItemPedido.Moeda,
                CotacaoMoeda = modeloItemPedido.CotacaoMoeda,
                ProdutoTipoIPI = modeloItemPedido.TipoIpi,
                ProdutoIPI = modeloItemPedido.Ipi,
                ST = modeloItemPedido.AliquotaST,
                Descontos = modeloItemPedido.DescontosEAcrescimosDoVendedor.ToList(),
                ProdutoPesoBruto = modeloItemPedido.ProdutoPesoBruto,
                ProdutoPesoDimensoesUnitario = modeloItemPedido.PesoDimensoesUnitario,
                ProdutoMultiplo = modeloItemPedido.ProdutoMultiploParaConversao,
                ValorFreteUnitario = itensMesmaGrade.Sum(i => i.ValorFreteUnitario),
                InformacoesAdicionais = modeloItemPedido.InformacoesAdicionais,
                PrecoMinimo = modeloItemPedido.PrecoMinimo,
                ProdutoCodigo = modeloItemPedido.ProdutoCodigo,
                ProdutoNome = modeloItemPedido.ProdutoNome,
                RegrasItemPedidoPolitica = ConverterDescontoParaItemPedido(primeiroItem.DescontosDePolitica.ToArray(), primeiroItem.PedidoId, primeiroItem.Id, empresaId),
                ConfiguracaoICMSSTID = modeloItemPedido.ConfiguracaoIcmsSt?.Id,
                ProdutoGradeSnapshotID = modeloItemPedido.ProdutoGradeSnapshotID,
                ProdutoAltura = modeloItemPedido.Produto.Altura,
                ProdutoLargura = modeloItemPedido.Produto.Largura,
                ProdutoComprimento = modeloItemPedido.Produto.Comprimento,
                ProdutoAgregadorNome = modeloItemPedido.ProdutoAgregadorNome,
                ProdutoAgregadorCodigo = modeloItemPedido.ProdutoAgregadorCodigo,
                ProdutoNomeGrade = modeloItemPedido.ProdutoNome,
                ProdutoAgregadorImagemPrincipal = string.Empty,
                ProdutoImagemPrincipal = string.Empty,
                ProdutoTipo = modeloItemPedido.Produto.Tipo,
                ProdutoPrecoTabelaPadrao = modeloItemPedido.Produto.PrecoTabela,
            };

            // Promotion rules come from the first item of the group, not from the item passed in,
            // matching the policy rules above.
            var regrasItemPedidoPromocao = new List<RegraItemPedido>();
            foreach (var promocao in primeiroItem.DescontosDePromocao)
            {
                regrasItemPedidoPromocao.Add(new RegraItemPedido()
                {
                    Desconto = promocao.DescontoAplicado,
                    RegraID = promocao.RegraId,
                });
            }
            itemPedido.RegrasItemPedidoPromocao = regrasItemPedidoPromocao;

            return itemPedido;
        }
        /// <summary>
        /// One ModeloPolitica per policy, in list order, keeping the policy's Ordem and its rules
        /// converted with applied discount zero.
        /// </summary>
        public static ModeloPolitica[] ConverterPoliticaParaModelo(List<PoliticaDeDescontoStruct> politicas)
        {
            var politicasParaUI = new ModeloPolitica[politicas.Count];

            for (var i = 0; i < politicas.Count; i++)
            {
                var politica = politicas[i];
                var regrasDaPromocaoCalculadas = ConverterDescontoParaModelo(politica.Regras);

                var modeloPolitica = new ModeloPolitica(politica.Ordem, regrasDaPromocaoCalculadas);

                politicasParaUI[i] = modeloPolitica;
            }

            return politicasParaUI;
        }

        /// <summary>
        /// Rebuilds policy rule structs from Desconto models, tagged with the given order, item and
        /// company ids. Politica is left null and only PoliticaId is kept, so anything that needs
        /// the policy itself must load it again, as ConverterPoliticasParaDescontoModelo does.
        /// </summary>
        private static IEnumerable<IRegraItemPedido> ConverterDescontoParaItemPedido(Desconto[] descontos, int pedidoId, int itemPedidoId, int empresaId)
        {
            // Capacity is preset to the discount count because exactly one struct is added per
            // discount.
            var regrasItemPedido = new List<RegraItemPedidoStruct>(descontos.Length);

            foreach (var desconto in descontos)
            {
                var regraItemPedido = new RegraItemPedidoStruct
                {
                    Desconto = desconto.DescontoAplicado,
                    RegraID = desconto.RegraId,
                    ItemPedidoID = itemPedidoId,
                    PedidoID = pedidoId,
                    EmpresaID = empresaId,
                    Regra = new RegraDeDescontoStruct
                    {
                        RegraId = desconto.RegraId,
                        Politica = null,
                        PoliticaId = desconto.PoliticaId,
                        Filtro = desconto.Filtro,
                        DescontoSugerido = desconto.DescontoSugerido,
                        DescontoMaximo = desconto.DescontoMaximo,
                        Editavel = desconto.Editavel,
                        AplicavelAPromocoes = desconto.AplicavelAPromocoes,
                        MovimentaSaldoFlex = desconto.MovimentaSaldoFlex,
                        FiltroJson = desconto.FiltroJson
                    }
                };

                regrasItemPedido.Add(regraItemPedido);
            }

            return regrasItemPedido;
        }

        /// <summary>
        /// Converts rule definitions into Desconto models with nothing applied yet, applied
        /// discount zero, so the screen starts from the suggested and maximum values. Each rule's
        /// Politica must be loaded because its name and representada are read.
        /// </summary>
        private static Desconto[] ConverterDescontoParaModelo(List<RegraDeDescontoStruct> regras)
        {
            var regrasConvertidas = new Desconto[regras.Count];
            for (var i = 0; i < regras.Count; i++)
            {
                var regra = regras[i];

                var desconto = new Desconto(
                    regra.RegraId,
                    regra.PoliticaId,
                    regra.Politica.Nome,
                    decimal.Zero,
                    regra.DescontoSugerido,
                    regra.DescontoMaximo,
                    regra.Editavel,
                    regra.AplicavelAPromocoes,
                    regra.MovimentaSaldoFlex,
                    regra.FiltroJson,
                    regra.Politica.RepresentadaId
                );

                regrasConvertidas[i] = desconto;
            }

            return regrasConvertidas;
        }

        /// <summary>
        /// Extension that turns a Quantidade's per-grade entries into a map keyed by GradesIDs.
        /// </summary>
        public static Dictionary<string, decimal> ConverterParaDicionarioGradeV2(this Quantidade quantidade)
        {
            var quantidadeGrades = new Dictionary<string, decimal>();
            foreach (var qtdGrade in quantidade.QuantidadeGrade)
            {
                // Add is used instead of the indexer, so two entries with the same GradesIDs raise
                // ArgumentException.
                quantidadeGrades.Add(qtdGrade.GradesIDs, qtdGrade.Quantidade);
            }

            return quantidadeGrades;
        }

        /// <summary>
        /// Builds the client model with the client's own address embedded; the address id is null
        /// because this address belongs to the client record, not to an additional address.
        /// </summary>
        public static ModeloCliente ConverterClienteParaModeloCliente(Cliente cliente)
        {
            var endereco = new ModeloEndereco(
                null,
                cliente.Numero,
                cliente.Endereco,
                cliente.Complemento,
                cliente.Estado,
                cliente.CEP,
                cliente.Cidade,
                cliente.Bairro);

            return new ModeloCliente(
                cliente.ID,
                cliente.RazaoSocial,
                cliente.NomeFantasia,
                cliente.Estado,
                cliente.Tipo,
                cliente.SegmentoId,
                cliente.Suframa,
                endereco);
        }

        /// <summary>
        /// Same address mapping as the one embedded in ConverterClienteParaModeloCliente, returned
        /// on its own.
        /// </summary>
        public static ModeloEndereco ConverterEnderecoParaModeloEndereco(Cliente cliente)
        {
            return new ModeloEndereco(
                null,
                cliente.Numero,
                cliente.Endereco,
                cliente.Complemento,
                cliente.Estado,
                cliente.CEP,
                cliente.Cidade,
                cliente.Bairro);
        }

        /// <summary>
        /// An additional address keeps its own ID, which sets it apart from the client's main
        /// address, whose id is null.
        /// </summary>
        public static ModeloEndereco ConverterEnderecoAdicionalParaModeloEndereco(EnderecoAdicional endereco)
        {
            return new ModeloEndereco(
                endereco.ID,
                endereco.Numero,
                endereco.Endereco,
                endereco.Complemento,
                endereco.Estado,
                endereco.Cep,
                endereco.Cidade,
                endereco.Bairro);
        }

        /// <summary>
        /// Copies a stored delivery address, id included, into the address model.
        /// </summary>
        public static ModeloEndereco ConverterEnderecoDeEntregaStructParaModeloEndereco(EnderecoDeEntregaStruct enderecoDeEntrega)
        {
            return new ModeloEndereco(
                enderecoDeEntrega.EnderecoEntregaId,
                enderecoDeEntrega.EnderecoEntregaNumero,
                enderecoDeEntrega.EnderecoEntregaEndereco,
                enderecoDeEntrega.EnderecoEntregaComplemento,
                enderecoDeEntrega.EnderecoEntregaEstado,
                enderecoDeEntrega.EnderecoEntregaCep,
                enderecoDeEntrega.EnderecoEntregaCidade,
                enderecoDeEntrega.EnderecoEntregaBairro);
        }

        /// <summary>
        /// Keeps only id, names and the stock-control flag of the representada.
        /// </summary>
        public static ModeloRepresentada ConverterRepresentadaParaModeloRepresentada(Representada representada)
        {
            return new ModeloRepresentada(
                representada.ID,
                representada.RazaoSocial,
                representada.NomeFantasia,
                representada.ControlarEstoque);
        }

        /// <summary>
        /// Loads the profitability configuration for the model. It returns null when the order has
        /// no configuration id or when the company may not view profitability, and otherwise reads
        /// the configuration from SQLite by id.
        /// </summary>
        public static ModeloConfiguracaoRentabilidade ObterConfiguracaoRentabilidade(int empresaId, int? configuracaoId)
        {
            if (!configuracaoId.HasValue)
                return null;

            // The permission check runs before the lookup, so without permission the configuration
            // is never read.
            var permiteVisualizarUsecase = PermiteVisualizarRentabilidadeUsecaseFactory.Make(empresaId);
            var possuiAcesso = permiteVisualizarUsecase.Executar();
            if (!possuiAcesso)
                return null;

            var gateway = ConfiguracaoRentabilidadeGatewaySQLiteFactory.Make(empresaId);
            var config = gateway.ObterPorID(configuracaoId.Value);

            // The result returned by ObterPorID is used without a null check, so the configuration
            // id must exist for the company.
            return new ModeloConfiguracaoRentabilidade(config.ID, config.FaixaOtimo, config.FaixaBom, config.FaixaRegular, config.Tipo, config.BloquearItensRuins, config.RepresentadaID);
        }

        /// <summary>
        /// Same mapping as above for a configuration already in hand; a null input gives null.
        /// </summary>
        public static ModeloConfiguracaoRentabilidade ObterConfiguracaoRentabilidade(ConfiguracaoRentabilidade configuracao)
        {
            if (configuracao == null)
                return null;

            return new ModeloConfiguracaoRentabilidade(configuracao.ID, configuracao.FaixaOtimo, configuracao.FaixaBom, configuracao.FaixaRegular, configuracao.Tipo, configuracao.BloquearItensRuins, configuracao.RepresentadaID);
        }

        /// <summary>
        /// Positional mapping of a Produto to the model, with a null stock balance read as 0.
        /// </summary>
        public static ModeloProduto ConverterProdutoParaModeloProduto(Produto produto)
        {
            return new ModeloProduto(produto.ID,
              produto.Codigo,
              produto.Nome,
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
              produto.SaldoEstoque ?? 0,
              produto.Tipo,
              produto.ProdutoAgregadorId,
              produto.PrecosEspecificos,
              produto.Observacao,
              produto.VersaoGrade);
        }

        /// <summary>
        /// Cria um modelo de ItemPedido "padrão", que nao é baseado em um BancoDeDados, para ser servido no controller "CriarModeloDePedido".
        /// </summary>
        /// <seealso>ModeloPedido.Construtor()</seealso>
        public static ModeloItemPedido CriarModeloItemPedidoVazio(
            ModeloPedido modeloPedido,
            ItemPedido itemPedido,
            ModeloProduto produto,
            ModeloTabelaPreco tabelaPreco,
            Quantidade quantidade,
            ConfiguracaoIcmsSt? configuracaoIcmsSt,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoSt,
            string clienteSuframa,
            Desconto[] descontosDePromocao,
            Desconto[] descontosDePolitica,
            string grupoGrade,
            decimal[] descontosVendedor)
        {
            //necessario buscar produto pois nao ta salvando essa informação
            var itemMesmoProduto = modeloPedido.Itens.FirstOrDefault(item => item.Produto.ProdutoAgregadorId == produto.Id);
            // An existing model item whose product's aggregator id equals this product's id counts
            // as the same grade product; its average net price is used when found, and the item's
            // stored PrecoFinal is used otherwise.
            decimal precoLiquidoCalculado = itemMesmoProduto != null
                ? modeloPedido.PrecoLiquidoMedioDoItem(itemMesmoProduto)
                : itemPedido.PrecoFinal;

            // New items keep the ID they were given instead of taking the next new-item id. The
            // decimal-places access and profitability settings come from the order model, and the
            // aggregator code and name come from the product passed in.
            var modeloItemPedido = new ModeloItemPedido(
                id: itemPedido.ID,
                pedidoId: itemPedido.PedidoID,
                produto: produto,
                tabelaPreco: tabelaPreco,
                cotacaoMoeda: itemPedido.CotacaoMoeda,
                quantidade: quantidade,
                descontosEAcrescimosDoVendedor: descontosVendedor,
                descontosDePromocao: descontosDePromocao,
                descontosDePolitica: descontosDePolitica,
                grupoGradeIds: System.Array.Empty<Desconto>(),
                moeda: itemPedido.ProdutoMoeda,
                precoLiquidoCalculado: precoLiquidoCalculado,
                ipi: itemPedido.ProdutoIPI ?? 0,
                tipoIpi: itemPedido.ProdutoTipoIPI,
                valorFreteUnitario: itemPedido.ValorFreteUnitario ?? 0,
                temAcessoAoRecursoDeSaldoFlex: temAcessoAoRecursoDeSaldoFlex,
                informacoesAdicionais: itemPedido.InformacoesAdicionais,
                ordem: itemPedido.Ordem,
                precoMinimo: itemPedido.PrecoMinimo,
                temAcessoAoBetaDeCasasDecimais: modeloPedido._temAcessoAoBetaDeCasasDecimais,
                temAcessoAoRecursoDeConfiguracaoST: temAcessoAoRecursoDeConfiguracaoSt,
                aliquotaST: itemPedido.ST,
                produtoGradeSnapshotId: itemPedido.ProdutoGradeSnapshotID,
                grupoGrade: grupoGrade,
                configuracaoRentabilidade: modeloPedido.ConfiguracaoRentabilidade,
                codigoDoProdutoAgregador: produto.Codigo,
                nomeDoProdutoAgregador: produto.Nome,
                configuracaoIcmsSt: configuracaoIcmsSt == null ? null : configuracaoIcmsSt,
                clienteSuframa: clienteSuframa,
                categoriaId: itemPedido.CategoriaId,
                precoProdutoTabela: default //Null, pois o produto vem de um delist de uma grade.
            );

            return modeloItemPedido;
        }
    }
}
