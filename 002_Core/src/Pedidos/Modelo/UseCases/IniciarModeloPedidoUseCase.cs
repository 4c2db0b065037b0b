/*
 * Builds a ModeloPedido from a Pedido. It first fills client names from the client gateway, loads
 * the profitability configuration and converts the items through Helper, either from a supplied
 * item list or from the order itself. When the order has no policy set, it records the policy ids
 * found in the item discounts as JSON on the order. It then assembles the address, client and
 * representada sub-models and returns the result of ProcessarPoliticas. The id-based overload
 * loads the order and works out flex-balance access before entering the same path. The factory
 * wires SQLite gateways scoped by company.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Clientes;
using Core.Infraestrutura;
using Core.PoliticasComerciais;
using Core.PoliticasComerciais.Gateway;
using Core.Produtos;
using Core.Produtos.Imagens;
using Core.Representadas;
using Core.SaldoFlex.Usecases;
using Core.TabelasDePreco;
using Newtonsoft.Json;
using ItemPedidoConvert = Core.Pedidos.Modelo.ItemPedido;


namespace Core.Pedidos.Modelo.UseCases
{
    public class IniciarModeloPedidoUseCase : IIniciarModeloPedidoUseCase
    {
        private readonly IPedidoGateway _pedidoGateway;
        private readonly IPoliticaDeDescontosGateway _politicaDeDescontosGateway;
        private readonly PossuiAcessoAoSaldoFlexUseCase _possuiAcessoAoSaldoFlexUseCase;
        private readonly IProdutoGateway _produtoGateway;
        private readonly IProdutoTabelaPrecoGateway _produtoTabelaPrecoGateway;
        private readonly ITabelaPrecoGateway _tabelaPrecoGateway;


        public IniciarModeloPedidoUseCase(
            IPedidoGateway pedidoGateway,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            PossuiAcessoAoSaldoFlexUseCase possuiAcessoAoSaldoFlexUseCase,
            IProdutoGateway produtoGateway,
            IProdutoTabelaPrecoGateway produtoTabelaPrecoGateway,
            ITabelaPrecoGateway tabelaPrecoGateway)
        {
            _pedidoGateway = pedidoGateway;
            _politicaDeDescontosGateway = politicaDeDescontosGateway;
            _possuiAcessoAoSaldoFlexUseCase = possuiAcessoAoSaldoFlexUseCase;
            _produtoGateway = produtoGateway;
            _tabelaPrecoGateway = tabelaPrecoGateway;
            _produtoTabelaPrecoGateway = produtoTabelaPrecoGateway;
        }


        /// <summary>
        /// Mutates the given pedido: client names may be overwritten and PoliticaPedidoJson may be
        /// set before the model is built. The policy gateway comes from the parameter here, not
        /// from the injected field.
        /// </summary>
        public ModeloPedido Executar(Pedido pedido,
            List<Core.Pedidos.ItemPedido> itensPedido,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoST,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            bool temAcessoAoBetaDeCasasDecimais
        )
        {
            // Lookup runs only for positive client ids; when no client is found the names already
            // on the order are kept.
            if (pedido.ClienteID > 0)
            {
                var cliente = ClienteGatewaySQLiteFactory.Make().ObterPorID(pedido.ClienteID);
                if (cliente != null)
                {
                    pedido.ClienteRazaoSocial = cliente.RazaoSocial;
                    pedido.ClienteNomeFantasia = cliente.NomeFantasia;
                }
            }

            // Loaded once and shared by the item conversion and the final model, so both see the
            // same configuration.
            var configuracaoRentabilidade = Helpers.Helper.ObterConfiguracaoRentabilidade(pedido.EmpresaID, pedido.ConfiguracaoRentabilidadeID);

            // The promotion gateway is created with the current date at call time and passed down
            // to the item conversion.
            var promocaoGateway = new PromocaoGatewaySQLite(DateTime.Today);
            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();

            var itens = ObterItens(pedido,
                itensPedido,
                temAcessoAoRecursoDeSaldoFlex,
                temAcessoAoRecursoDeConfiguracaoST,
                politicaDeDescontosGateway,
                temAcessoAoBetaDeCasasDecimais,
                configuracaoRentabilidade,
                promocaoGateway,
                obterUrlDaImagemDoProduto);

            return InstanciarModeloPedido(pedido, temAcessoAoBetaDeCasasDecimais, itens, configuracaoRentabilidade);
        }

        private ItemPedidoConvert.ModeloItemPedido[] ObterItens(Pedido pedido,
            List<Core.Pedidos.ItemPedido> itensPedido,
            bool temAcessoAoRecursoDeSaldoFlex,
            bool temAcessoAoRecursoDeConfiguracaoST,
            IPoliticaDeDescontosGateway politicaDeDescontosGateway,
            bool temAcessoAoBetaDeCasasDecimais,
            ModeloConfiguracaoRentabilidade configuracaoRentabilidade,
            PromocaoGatewaySQLite promocaoGateway,
            IObterUrlDaImagemDoProduto obterUrlDaImagemDoProduto)
        {
            // A null or empty list selects the Helper overload that takes no item list, so items
            // are derived from the order; otherwise the supplied items are converted. Both
            // overloads receive the same gateways and settings.
            return itensPedido is null || !itensPedido.Any() ?
                Helpers.Helper.ConverterItensDoPedidoParaCriarOModeloDePedido(pedido, temAcessoAoRecursoDeSaldoFlex,
                    temAcessoAoRecursoDeConfiguracaoST, politicaDeDescontosGateway, _produtoTabelaPrecoGateway, _tabelaPrecoGateway, temAcessoAoBetaDeCasasDecimais, _produtoGateway,
                    configuracaoRentabilidade, promocaoGateway, obterUrlDaImagemDoProduto) :
                Helpers.Helper.ConverterItensDoPedidoParaCriarOModeloDePedido(pedido, itensPedido, temAcessoAoRecursoDeSaldoFlex, temAcessoAoRecursoDeConfiguracaoST,
                    politicaDeDescontosGateway, _produtoTabelaPrecoGateway, _tabelaPrecoGateway, temAcessoAoBetaDeCasasDecimais, _produtoGateway, configuracaoRentabilidade,
                    promocaoGateway, obterUrlDaImagemDoProduto);
        }

        private ModeloPedido InstanciarModeloPedido(Pedido pedido, bool temAcessoAoBetaDeCasasDecimais,
            ItemPedidoConvert.ModeloItemPedido[] itens, ModeloConfiguracaoRentabilidade configuracaoRentabilidade)
        {
            // Verificando se a PoliticaPedido não está preenchida e se itens foi montado com sucesso.
            // Caso proceda, pegar as politicas que foram aplicadas alterando os itens do pedido e salva este valor no Pedido
            if (pedido.PoliticaPedido.None() && itens != null && itens.Any())
            {
                // Collects the PoliticaId of every policy discount across all items without
                // repeats, e.g. items carrying policies [3, 5] and [5] give [3, 5].
                var politicasAplicadasNosItens = itens.SelectMany(item =>
                    item.DescontosDePolitica.Select(desconto => desconto.PoliticaId)).Distinct()
                    .ToList();

                // With no policy discounts on any item the JSON is left untouched.
                if (politicasAplicadasNosItens.Any())
                    pedido.PoliticaPedidoJson = JsonConvert.SerializeObject(politicasAplicadasNosItens);
            }

            var politicaAplicadaNoPedido = Helpers.Helper.ConverterPoliticaParaModelo(pedido.PoliticasDoPedido);

            // The same address model goes into both the client model and the order model.
            var modeloEndereco = new ModeloEndereco(
                pedido.EnderecoEntregaId,
                pedido.EnderecoEntregaNumero,
                pedido.EnderecoEntregaEndereco,
                pedido.EnderecoEntregaComplemento,
                pedido.EnderecoEntregaEstado,
                pedido.EnderecoEntregaCep,
                pedido.EnderecoEntregaCidade,
                pedido.EnderecoEntregaBairro);

            // Pedido.Cliente may be null, in which case type, segment and Suframa are passed as
            // null.
            var modeloCliente = new ModeloCliente(
                pedido.ClienteID,
                pedido.ClienteRazaoSocial,
                pedido.ClienteNomeFantasia,
                pedido.ClienteEstado,
                pedido.Cliente?.Tipo,
                pedido.Cliente?.SegmentoId,
                pedido.Cliente?.Suframa,
                modeloEndereco);

            var modeloRepresentada = ObterModeloRepresentada(pedido);

            var modeloPedido = new ModeloPedido(
                pedido.ID,
                modeloCliente,
                itens,
                politicaAplicadaNoPedido,
                pedido.CondicaoPagamentoID,
                pedido.CriadorID,
                modeloRepresentada,
                pedido.EmpresaID,
                pedido.ValorFrete,
                pedido.IdsDasTags.ToArray(),
                temAcessoAoBetaDeCasasDecimais,
                pedido.Status,
                modeloEndereco,
                pedido.TransportadoraID,
                configuracaoRentabilidade);

            // The model processes its own policies, and that returned model, not the one built
            // above, is what callers receive.
            return modeloPedido.ProcessarPoliticas(modeloPedido);
        }

        private ModeloRepresentada ObterModeloRepresentada(Pedido pedido)
        {
            // Non-positive ids yield a placeholder with id 0, empty names and stock control off,
            // without querying the gateway.
            if (pedido.RepresentadaID <= 0)
                return new ModeloRepresentada(0, string.Empty, string.Empty, false);

            var representada = RepresentadaGatewaySQLiteFactory.Make().ObterPorID(pedido.RepresentadaID);
            
            return new ModeloRepresentada(representada.ID, representada.RazaoSocial, representada.NomeFantasia,
                representada.ControlarEstoque);
        }

        /// <summary>
        /// Loads the order, decides flex-balance access from its company, representada and creator,
        /// then runs the main overload with a null item list so items are taken from the order,
        /// using the injected policy gateway.
        /// </summary>
        public ModeloPedido Executar(int pedidoId,
            bool temAcessoAoRecursoDeConfiguracaoSt, bool temAcessoAoBetaDeCasasDecimais)
        {
            var pedido = ObterPedido(pedidoId) as Pedido;

            var temAcessoSaldoFlex = _possuiAcessoAoSaldoFlexUseCase.Executar(pedido.EmpresaID, pedido.RepresentadaID,
                pedido.CriadorID);

            return Executar(pedido, null, temAcessoSaldoFlex, temAcessoAoRecursoDeConfiguracaoSt,
                _politicaDeDescontosGateway, temAcessoAoBetaDeCasasDecimais);
        }

        private IPedido ObterPedido(int pedidoId)
        {
            return _pedidoGateway.ObterPorId(pedidoId);
        }
    }

    /// <summary>
    /// Builds the use case with SQLite-backed gateways; empresaId scopes the order, product and
    /// price-table gateways, while the others are created without it.
    /// </summary>
    public static class IniciarModeloPedidoUseCaseFactory
    {
        public static IIniciarModeloPedidoUseCase Make(int empresaId)
        {
            var pedidoGateway = PedidoGatewaySQLiteFactory.Make(empresaId);
            var politicaDeDescontosGateway = new PoliticaDeDescontosGatewaySQLite();
            var possuiAcessoAoSaldoFlexUseCase = PossuiAcessoAoSaldoFlexUseCaseFactory.Make();
            var produtoGateway = ProdutoGatewaySQLiteFactory.Make(empresaId);
            var produtoTabelaPrecoGateway = ProdutoTabelaPrecoGatewaySQLiteFactory.Make();
            var tabelaPrecoGateway = TabelaPrecoSQLiteGatewayFactory.Make(empresaId);

            return new IniciarModeloPedidoUseCase(pedidoGateway, politicaDeDescontosGateway,
                possuiAcessoAoSaldoFlexUseCase, produtoGateway, produtoTabelaPrecoGateway, tabelaPrecoGateway);
        }
    }
}
