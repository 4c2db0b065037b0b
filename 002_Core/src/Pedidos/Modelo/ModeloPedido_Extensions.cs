/*
 * Extension methods that turn a stored order (Pedidos.Pedido and its Pedidos.ItemPedido rows) into
 * the in-memory ModeloPedido and its item models, plus a few queries over the model's items.
 * CarregarModelo builds the order model and a side record of header fields. AdicionarItemAoModelo
 * turns one stored item into a model item using gateways and promotion data handed in by the
 * caller. CriarModeloItemPedidoVazio opens its own SQLite gateways and builds a zero-quantity
 * item. Several paths read the logged company from Infraestrutura.Utils.Sessao.sessao, so a
 * session with a logged company must exist before they run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Administrativo.RecursosBeta;
using Core.Impostos.ConfiguracoesICMSST;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.TiposDePedido;
using Core.Representadas;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Gateway;
using Core.Pedidos.Modelo.ItemPedido;
using Core.Produtos;
using Core.SaldoFlex;
using Core.SaldoFlex.Usecases;
using Core.Pedidos.Modelo.UseCases;
using Core.TabelasDePreco;

namespace Core.Pedidos.Modelo
{
    public static class ModeloPedido_Extensions
    {
        /// <summary>
        /// Returns "Pedido" when Gerado is true and "Orçamento" otherwise.
        /// </summary>
        public static String DescricaoPedidoOuOrcamento(this ModeloPedido modeloPedido) =>
            modeloPedido.Gerado ? "Pedido" : "Orçamento";

        /// <summary>
        /// Returns both models as one tuple. The saldo flex and beta-feature checks run once here
        /// and their results go into the init use case.
        /// </summary>
        public static (ModeloPedido modeloPedido, ModeloPedidoInformacoesAdicionais modeloPedidoInformacoesAdicionais) CarregarModelo(this Pedidos.Pedido pedido)
        {
            var politicaDeDescontosGateway = new PoliticaDeDescontosGatewaySQLite();

            // Checks saldo flex access with the order's own company, representada and creator, not
            // with the session.
            var usuarioPossuiAcessoAoSaldoFlex =
               PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(pedido.EmpresaID, pedido.RepresentadaID,
                                                                      pedido.CriadorID);

            var temAcessoAoRecursoDeConfiguracaoSt = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
            var temAcessoRecursoCasasDecimais = AcessoRecursoBetaServices.TemAcessoAoRecursoCasasDecimais();

            // The use case factory takes the session's logged company, while the saldo flex check
            // above used pedido.EmpresaID; the two can differ.
            var modeloPedido = IniciarModeloPedidoUseCaseFactory.Make(Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID).Executar(
                  pedido, pedido.Itens, usuarioPossuiAcessoAoSaldoFlex, temAcessoAoRecursoDeConfiguracaoSt,
                  politicaDeDescontosGateway, temAcessoRecursoCasasDecimais);

            // Loaded as a separate step, which does its own order-type and representada lookups.
            var modeloPedidoInformacoesAdicionais = pedido.CarregarModeloPedidoInformacoesAdicionais();

            return (modeloPedido, modeloPedidoInformacoesAdicionais);
        }

        /// <summary>
        /// Resolves the order type through a use case and the representada through the SQLite
        /// gateway, then copies the header fields into a new record.
        /// </summary>
        public static ModeloPedidoInformacoesAdicionais CarregarModeloPedidoInformacoesAdicionais(this Pedidos.Pedido pedido)
        {
            var tipoPedido = ObterTipoPedidoUsecaseFactory.Make().Executar(pedido);
            var representada = CarregarRepresentadaPorId(pedido.RepresentadaID);

            // Gaps get defaults: a null Origem becomes 3, a missing order type gives an empty
            // TipoPedidoNome, a null Cliente gives a null ClienteExcecaoFiscalId, and an unknown
            // representada gives a null RepresentadaCNPJ.
            return new ModeloPedidoInformacoesAdicionais
            {
                Origem = pedido.Origem ?? 3,
                Status = pedido.Status,
                Faturamento = pedido.Faturamento,
                Numero = pedido.Numero,
                OnlineId = pedido.OnlineID,
                DataEmissao = pedido.DataEmissao,
                FormaPagamentoId = pedido.FormaPagamentoID,
                InformacoesAdicionais = pedido.InformacoesAdicionais,
                ContatoId = pedido.ContatoID,
                ContatoNome = pedido.ContatoNome,
                ClienteCNPJ = pedido.ClienteCNPJ,
                ClienteSuframa = pedido.ClienteSuframa,
                ClienteExcecaoFiscalId = pedido.Cliente?.ExcecaoFiscalID,
                TransportadoraNome = pedido.TransportadoraNome,
                CondicaoPagamento = pedido.CondicaoPagamento,
                TipoPedidoNome = tipoPedido?.Nome ?? string.Empty,
                TipoPedidoId = pedido.TipoPedidoId,
                Rastreamento = pedido.Rastreamento,
                RepresentadaCNPJ = representada?.CNPJ,
            };

            // Turns RepresentadaInexistenteException into null; any other exception propagates.
            // The as cast also yields null if the gateway returns something that is not a
            // Representada.
            static Representada CarregarRepresentadaPorId(int representadaId)
            {
                try
                {
                    return RepresentadaGatewaySQLiteFactory
                        .Make()
                        .ObterPorID(representadaId) as Representada;
                }
                catch (RepresentadaInexistenteException)
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Unlike CriarModeloItemPedidoVazio, this takes its gateways, active promotions and
        /// applied rules from the caller. The result is the tuple returned by
        /// AdicionarOuAtualizarItem.
        /// </summary>
        public static (ModeloPedido modeloPedido, ModeloItemPedido modeloItemPedido) AdicionarItemAoModelo(
            this ModeloPedido modeloPedido,
            ModeloPedidoInformacoesAdicionais modeloPedidoInformacoesAdicionais,
            Pedidos.ItemPedido itemPedido,
            Produtos.Produto produto,
            Quantidade quantidade,
            ITabelaPrecoGateway tabelaPrecoGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            IEnumerable<IPolitica> promocoesAtivas,
            IEnumerable<IRegra> regrasAplicadas,
            Boolean temAcessoAoRecursoDeSaldoFlex,
            Boolean temAcessoAoRecursoDeConfiguracaoSt)
        {
            // When the caller passes null, the quantity is derived from the item's stored
            // quantity, grade string and grade version.
            quantidade ??= Core.Pedidos.Modelo.Helpers.Helper.ObterQuantidade(itemPedido.Quantidade, itemPedido.QuantidadeGradeString, itemPedido.VersaoGrade);

            // ST configuration is looked up by the item's configured ID, the product NCM, the
            // client's state and the fiscal exception; a null lookup stays null.
            // modeloPedido.Cliente must not be null here.
            var configuracaoIcmsSt = ObterConfiguracaoIcmsStModelo(ObterConfiguracaoIcmsSt(itemPedido.ConfiguracaoICMSSTID, produto.NCMID, modeloPedido.Cliente.Estado, modeloPedidoInformacoesAdicionais.ClienteExcecaoFiscalId));
            var modeloTabelaPreco = Helpers.Helper.ObterModeloTabelaPreco(tabelaPrecoGateway, produtoTabelaPrecoGateway, itemPedido.TabelaPrecoID, produto.ID);
            var modeloProduto = Helpers.Helper.CriarModeloProduto(produto);
            // The stored discounts become the seller discounts and are copied into an array.
            var descontosAcrescimos = itemPedido.Descontos.ToArray();
            // Promotion discounts are built from the in-memory promotion and rule lists, not read
            // through a promotion gateway.
            var descontosAplicados = Helpers.Helper.ConverterParaDescontoModelo(itemPedido.RegrasItemPedidoPromocao, promocoesAtivas, regrasAplicadas);
            var descontosAplicadosOuVigentes = Helpers.Helper.ConverterPoliticasParaDescontoModelo(itemPedido.RegrasItemPedidoPolitica, politicaDeDescontosGateway, null);

            // Passes the stored item ID with the built models. The product's Codigo and Nome go in
            // as the aggregator code and name.
            return modeloPedido.AdicionarOuAtualizarItem(itemPedido.ID,
                                                         modeloProduto,
                                                         itemPedido.ProdutoID,
                                                         modeloTabelaPreco,
                                                         itemPedido.CotacaoMoeda,
                                                         quantidade,
                                                         descontosVendedor: descontosAcrescimos,
                                                         descontosAplicados,
                                                         descontosAplicadosOuVigentes,
                                                         moeda: itemPedido.ProdutoMoeda,
                                                         precoFinal: itemPedido.PrecoFinal,
                                                         ipi: itemPedido.ProdutoIPI,
                                                         tipoIpi: itemPedido.ProdutoTipoIPI,
                                                         possuiSaldoFlex: temAcessoAoRecursoDeSaldoFlex,
                                                         informacoesAdicionais: itemPedido.InformacoesAdicionais,
                                                         ordem: itemPedido.Ordem,
                                                         precoMinimo: itemPedido.PrecoMinimo,
                                                         temAcessoAoRecursoDeConfiguracaoSt,
                                                         valorProdutoST: itemPedido.ST,
                                                         produtoGradeSnapshotID: itemPedido.ProdutoGradeSnapshotID,
                                                         grupoGrade: itemPedido.GrupoGrades,
                                                         produtoAgregadorCodigo: produto.Codigo,
                                                         produtoAgregadorNome: produto.Nome,
                                                         configuracaoIcmsSt: configuracaoIcmsSt,
                                                         clienteSuframa: modeloPedidoInformacoesAdicionais.ClienteSuframa,
                                                         itemPedido.CategoriaId);
        }

        public static void Salvar(this ModeloPedido modeloPedido)
        {
        }

        /// <summary>
        /// Builds an item with quantity zero for produtoId. The price, product, promotion and
        /// policy gateways are created here, scoped to the session's logged company.
        /// </summary>
        public static ModeloItemPedido CriarModeloItemPedidoVazio(
            this ModeloPedido modeloPedido,
            Pedidos.ItemPedido itemPedido,
            String clienteSuframa,
            Int32? excecaoFiscalId,
            Int32 produtoId,
            String grupoGrade)
        {
            var tabelaPrecoGateway = TabelasDePreco.TabelaPrecoSQLiteGatewayFactory.Make(Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID);
            var produtoTabelaPrecoGateway = ProdutoTabelaPrecoGatewaySQLiteFactory.Make();
            // Promotions are evaluated against the machine's local date at the time of the call.
            var promocaoGateway = new PromocaoGatewaySQLite(DateTime.Today);
            var politicaDeDescontosGateway = new PoliticaDeDescontosGatewaySQLite();
            var produtoGateway = new ProdutoGatewaySQLite(Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID);
            // The saldo flex check takes the order's company, representada and creator, as in
            // CarregarModelo; the use case's ModeloPedido overload reads them from the order.
            var usuarioPossuiAcessoAoSaldoFlex = PossuiAcessoAoSaldoFlexUseCaseFactory.Make().Executar(modeloPedido);
            var temAcessoAoRecursoDeConfiguracaoSt = AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();
            // Quantity is zero, but the grade version comes from the stored item.
            var quantidade = new Quantidade(0m, itemPedido.VersaoGrade);
            // The product is fetched by the produtoId argument, not by itemPedido.ProdutoID.
            var produto = produtoGateway.BuscarPorID(produtoId);

            // Uses the excecaoFiscalId argument instead of the order's side record.
            var configuracaoIcmsSt = ObterConfiguracaoIcmsStModelo(ObterConfiguracaoIcmsSt(itemPedido.ConfiguracaoICMSSTID, produto.NCMID, modeloPedido.Cliente.Estado, excecaoFiscalId));
            var modeloTabelaPreco = Helpers.Helper.ObterModeloTabelaPreco(tabelaPrecoGateway, produtoTabelaPrecoGateway, itemPedido.TabelaPrecoID, produto.ID);
            var modeloProduto = Helpers.Helper.CriarModeloProduto(produto);
            // Here promotion discounts are read through the gateway. The cast on null picks the
            // overload that takes a Dictionary<string, string>.
            var descontosAplicados = Helpers.Helper.ConverterPromocaoParaDescontoModelo(itemPedido.RegrasItemPedidoPromocao, promocaoGateway, (Dictionary<string, string>)null);
            var descontosAplicadosOuVigentes = Helpers.Helper.ConverterPoliticasParaDescontoModelo(itemPedido.RegrasItemPedidoPolitica, politicaDeDescontosGateway, null);

            // Stays empty unless a matching grade item is found below.
            var descontosEAcrescimosDoVendedor = Array.Empty<decimal>();

            // Takes the first GradeV3 item in the same grade group and copies its seller discounts
            // to the new item. Example: an existing GradeV3 item in group "A" with seller
            // discounts [5, 2] gives a new group "A" item [5, 2]; with no match the list stays
            // empty.
            var itemPedidoEncontrado = modeloPedido.Itens.FirstOrDefault(item =>
                item.VersaoGrade == VersaoGrade.GradeV3 &&
                item.GrupoGrade == grupoGrade);

            if (itemPedidoEncontrado != null)
            {
                descontosEAcrescimosDoVendedor = itemPedidoEncontrado.DescontosEAcrescimosDoVendedor.ToArray();
            }

            var modeloItemPedido = Helpers.Helper.CriarModeloItemPedidoVazio(modeloPedido,
                                                                     itemPedido,
                                                                     modeloProduto,
                                                                     modeloTabelaPreco,
                                                                     quantidade,
                                                                     configuracaoIcmsSt,
                                                                     usuarioPossuiAcessoAoSaldoFlex,
                                                                     temAcessoAoRecursoDeConfiguracaoSt,
                                                                     clienteSuframa,
                                                                     descontosAplicados,
                                                                     descontosAplicadosOuVigentes,
                                                                     grupoGrade,
                                                                     descontosEAcrescimosDoVendedor);


            return modeloItemPedido;
        }

        /// <summary>
        /// A null configuration passes through as null; anything else is converted to the model
        /// form.
        /// </summary>
        private static ConfiguracaoIcmsSt? ObterConfiguracaoIcmsStModelo(IConfiguracaoICMSST configuracaoIcmsSt) =>
            configuracaoIcmsSt == null
                ? (ConfiguracaoIcmsSt?)null
                : Helpers.Helper.ConverterParaConfiguracaoIcmsStModelo(configuracaoIcmsSt);

        /// <summary>
        /// A null NCM is sent as 0. The use case is built for the session's logged company.
        /// </summary>
        private static IConfiguracaoICMSST ObterConfiguracaoIcmsSt(Int32? configuracaoIcmsStId, Int32? ncmId, String clienteEstado, Int32? excecaoFiscalId) =>
           ObterConfiguracaoICMSSTUsecaseFactory.Make(Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID)
               .Executar(configuracaoIcmsStId, ncmId ?? 0, clienteEstado, excecaoFiscalId);

        /// <summary>
        /// Sums QuantidadeCalculada over items whose ProdutoId matches and items whose product's
        /// ProdutoAgregadorId matches, so grade children count toward their aggregator. Example:
        /// product 10 at 2 plus a child of 10 at 3 gives 5. With no match the sum is 0.
        /// </summary>
        public static Decimal QuandidadeProdutoJaAdicionado(
           this ModeloPedido modeloPedido,
           Int32 produtoId)
        {
            return modeloPedido.Itens.Where(item => item.ProdutoId == produtoId || item.Produto?.ProdutoAgregadorId == produtoId).Sum(item => item.QuantidadeCalculada);
        }

        /// <summary>
        /// Only a direct ProdutoId match counts here; children of an aggregator are not found,
        /// unlike QuandidadeProdutoJaAdicionado.
        /// </summary>
        public static Boolean ProdutoJaAdicionado(
            this ModeloPedido modeloPedido,
            Int32 produtoId)
        {
            return modeloPedido.Itens.Any(item => item.ProdutoId == produtoId);
        }

        /// <summary>
        /// Returns an empty string when the weight is null or zero. Otherwise the interpolated
        /// format is "N3": three decimals with the current culture's group separator and "Kg"
        /// appended with no space. Example: 1234.5 gives "1.234,500Kg" under pt-BR.
        /// </summary>
        public static String PesoBrutoTotalDoItemComKg(
            this ModeloPedido modeloPedido,
            ModeloItemPedido modeloItemPedido)
        {
            var pesoBrutoTotalItem = modeloPedido.PesoBrutoTotalDoItem(modeloItemPedido);

            return pesoBrutoTotalItem is null || pesoBrutoTotalItem == 0
                ? String.Empty
                : pesoBrutoTotalItem.Value.ToString($"N{3}") + "Kg";
        }
    }
}
