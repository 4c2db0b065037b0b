/*
 * Flags order items whose profitability would become Ruim if the given discounts were added to
 * them, and reports each one through the presenter. Executar acts only when the account is
 * allowed, the order's configuration can be loaded, and that configuration is active with item
 * blocking switched on. For each item the gateway returns, a one-unit copy is built with the
 * combined discounts and a recomputed final price. The copy is classified with the configured
 * method, and the original item is reported when the band is Ruim. The discount and pricing steps
 * are virtual so a subclass can change how new discounts apply.
 */
using Core.Pedidos.Calculos.Descontos;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Rentabilidade
{
    public class ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecase
    {
        private IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter;
        private PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase;
        private IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway;
        private IPedidoGateway pedidoGateway;
        private IItemPedidoGateway itemPedidoGateway;
        /// <summary>
        /// Protected so that subclasses price items with the same instance.
        /// </summary>
        protected DescontoEntity descontoEntity;
        /// <summary>
        /// Loaded by PossuiConfiguracao and read by the later steps of the same run.
        /// </summary>
        private IConfiguracaoRentabilidadeStruct configuracao;

        public ValidarBloqueioDeRentabilidadeRuimAoAdicionarDescontosNoPedidoUsecase(IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter presenter,
            PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase,
            IPedidoGateway pedidoGateway,
            IItemPedidoGateway itemPedidoGateway,
            IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway)
        {
            this.presenter = presenter;
            this.permiteVisualizarRentabilidadeUsecase = permiteVisualizarRentabilidadeUsecase;
            this.pedidoGateway = pedidoGateway;
            this.itemPedidoGateway = itemPedidoGateway;
            this.configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
            descontoEntity = new DescontoEntity();
        }

        public void Executar(int pedidoID, List<decimal> descontos)
        {
            // PossuiConfiguracao must run before BloqueioDeItensRuinsAtivo because it fills the
            // configuracao field that the latter reads.
            if (TemPermissao() && PossuiConfiguracao(pedidoID) && BloqueioDeItensRuinsAtivo())
            {
                BloquearItensRuins(pedidoID, descontos);
            }
        }

        private bool TemPermissao()
        {
            return permiteVisualizarRentabilidadeUsecase.Executar();
        }

        private bool PossuiConfiguracao(int pedidoID)
        {
            try
            {
                var configuracaoRentabilidadeID = pedidoGateway.ObterConfiguracaoDeRentabilidadeID(pedidoID);
                configuracao = configuracaoRentabilidadeGateway.ObterPorID(configuracaoRentabilidadeID);            
                return true;
            }

            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                return false;
            }
        }

        private bool BloqueioDeItensRuinsAtivo()
        {
            return new ConfiguracaoRentabilidadeEntity(configuracao).IsAtiva() && configuracao.BloquearItensRuins;
        }

        private void BloquearItensRuins(int pedidoID, List<decimal> novosDescontos)
        {
            var itensToRentabilidadeCheck = itemPedidoGateway.BuscarItensExcetoAquelesQueTiveramPrecoLiquidoAlteradoManualmente(pedidoID);

            foreach (var item in itensToRentabilidadeCheck)
            {
                BloquearItensComRentabilidadeRuim(item, novosDescontos);
            }
        }

        private void BloquearItensComRentabilidadeRuim(IItemPedido item, List<decimal> novosDescontos)
        {
            // Quantity 1 and a zero gross price make the copy price a single unit; the minimum
            // price is carried over for the minimum-price method.
            var itemPedido = new ItemPedidoStruct()
            {
                ProdutoNome = item.ProdutoNome,
                ProdutoCodigo = item.ProdutoCodigo,
                Descontos = ObterDescontos(item, novosDescontos),
                ProdutoPrecoTabela = item.ProdutoPrecoTabela,
                Quantidade = 1,
                Ordem = "0",
                PrecoBruto = 0,
                PrecoFinal = ObterPrecoDoItem(item, novosDescontos),
                PrecoMinimo = item.PrecoMinimo,
            };

            if (RentabilidadeFactoryMethod.Make(configuracao).FaixaDeRentabilidade(itemPedido) == RentabilidadeEnum.Ruim)
            {
                presenter.ItemComRentabilidadeRuim(item);
            }
        }

        protected virtual decimal ObterPrecoDoItem(IItemPedido item, List<decimal> descontos)
        {
            // Example: existing discounts [5] and new discounts [10] give [5, 10], followed by the
            // policy and promotion discounts, all passed to DescontoEntity together with the table
            // price.
            var descontosDoItem = ObterDescontos(item, descontos)
                .Concat(item.DescontosDePoliticas)
                .Concat(item.DescontosDePromocoes)
                .ToList();

            return descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(item.ProdutoPrecoTabela, descontosDoItem);
        }

        /// <summary>
        /// Keeps the item's own discounts and appends the new ones in a fresh list, leaving both
        /// inputs unchanged.
        /// </summary>
        protected virtual List<decimal> ObterDescontos(IItemPedido item, List<decimal> novosDescontos)
        {
            var descontosItem = new List<decimal>();
            descontosItem.AddRange(item.Descontos);
            descontosItem.AddRange(novosDescontos);

            return descontosItem;
        }
    }
}
