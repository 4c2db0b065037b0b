/*
 * Checks an acréscimo or desconto percentage about to be applied to a whole order. It checks first
 * against the collaborator's limit for the order and then for each item it affects. Results go
 * only to the presenter, which collects either one order-level error or a list of offending items.
 * Plan permission and limits are read once and reused for every item. Without a collaborator
 * configuration, the method ends without reporting anything.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores;
using Core.Infraestrutura.Threading.Tasks;
using Core.Pedidos;
using Core.Pedidos.Calculos.Descontos;
using Core.Pedidos.LimiteDeDesconto;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarAdicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase
    {
        private readonly ValidarLimiteDeAcrescimoEDescontoUsecase _validarLimiteDeAcrescimoEDescontoUsecase;
        private readonly PermiteVisualizarLimiteDeDescontoUsecase _permiteVisualizarLimiteDeDescontoUsecase;
        private readonly ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter _presenter;
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;
        private readonly IItemPedidoGateway _itemPedidoGateway;
        /// <summary>
        /// Created here rather than injected. It both sums percentages and applies a percentage to
        /// a price.
        /// </summary>
        private readonly DescontoEntity _descontoEntity;
        
        public ValidarAdicaoDeAcrescimoEDescontoNosItensDoPedidoUsecase(
            ValidarLimiteDeAcrescimoEDescontoUsecase validarLimiteDeAcrescimoEDescontoUsecase,
            PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase,
            ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter presenter,
            IRepresentadaColaboradorGateway representadaColaboradorGateway,
            IItemPedidoGateway itemPedidoGateway
        )
        {
            _validarLimiteDeAcrescimoEDescontoUsecase = validarLimiteDeAcrescimoEDescontoUsecase;
            _permiteVisualizarLimiteDeDescontoUsecase = permiteVisualizarLimiteDeDescontoUsecase;
            _presenter = presenter;
            _representadaColaboradorGateway = representadaColaboradorGateway;
            _itemPedidoGateway = itemPedidoGateway;
            _descontoEntity = new DescontoEntity();
        }

        public void Executar(
            int pedidoID,
            int colaboradorID,
            int representadaID,
            decimal percentualDeAcrescimoOuDescontoTotal
        )
        {
            // The catch below swallows
            // ConfiguracaoDeColaboradorPorRepresentadaInexistenteException from the limit lookup,
            // so a missing configuration means no validation and no presenter call.
            try
            {
                var permiteVisualizarLimite = _permiteVisualizarLimiteDeDescontoUsecase.Executar();
                var limite = _representadaColaboradorGateway.ObterLimiteDeAcrescimoEDesconto(representadaID, colaboradorID);

                // Negative percentages count as acréscimo and positive ones as desconto. For
                // example, -12 against an acréscimo limit of 10 yields Acrescimo with Limite 10.
                var resultado = _validarLimiteDeAcrescimoEDescontoUsecase.Executar(permiteVisualizarLimite, limite, percentualDeAcrescimoOuDescontoTotal);

                if (ExtrapolouLimite(resultado))
                {
                    if (resultado.Extrapolou == LimiteDeDescontoEnum.Acrescimo)
                    {
                        _presenter.ApresentarErroLimiteAcrescimo(resultado.Limite);
                    }
                    
                    if (resultado.Extrapolou == LimiteDeDescontoEnum.Desconto)
                    {
                        _presenter.ApresentarErroLimiteDesconto(resultado.Limite);
                    }

                    // An order-level violation ends the check, so no item is added to the
                    // presenter in that case.
                    return;
                }

                // The gateway leaves out items whose net price was changed by hand, so they are
                // never reported.
                foreach (var item in ObterItens(pedidoID))
                {
                    var percentualDeAcrescimosEDescontosDoItem = ObterPercentualDeAcrescimosEDescontosDoItem(item, percentualDeAcrescimoOuDescontoTotal);
                    var resultadoItem = _validarLimiteDeAcrescimoEDescontoUsecase.Executar(permiteVisualizarLimite, limite, percentualDeAcrescimosEDescontosDoItem);

                    // Each offending item is appended to the presenter's list; items within the
                    // limit are skipped.
                    if (ExtrapolouLimite(resultadoItem))
                    {
                        if (resultadoItem.Extrapolou == LimiteDeDescontoEnum.Acrescimo)
                        {
                            _presenter.AdicionarItemQueSuperouLimiteDeAcrescimo(resultadoItem.Limite, item);
                        }

                        if (resultadoItem.Extrapolou == LimiteDeDescontoEnum.Desconto)
                        {
                            _presenter.AdicionarItemQueSuperouLimiteDeDesconto(resultadoItem.Limite, item);
                        }
                    }
                }
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException)
            { }
        }

        private bool ExtrapolouLimite(ResultadoValidacaoLimiteDeAcrescimoEDesconto resultado)
        {
            // True for every result except NaoExtrapolou.
            return resultado.Extrapolou != Pedidos.LimiteDeDesconto.LimiteDeDescontoEnum.NaoExtrapolou;
        }

        private List<IItemPedido> ObterItens(int pedidoID)
        {
            return _itemPedidoGateway.BuscarItensExcetoAquelesQueTiveramPrecoLiquidoAlteradoManualmente(pedidoID);
        }

        private decimal ObterPercentualDeAcrescimosEDescontosDoItem(IItemPedido item, decimal percentualDeAcrescimoOuDescontoTotal)
        {
            // Items that already carry percentages are combined with the new one through
            // SomarPercentuaisDeDesconto. For example, item percentages 5 and 3 plus an order-wide
            // 2 become the list [5, 3, 2].
            if (item.Descontos.Any())
            {
                var percentuaisDeAcrescimosEDescontos = new List<decimal>();
                percentuaisDeAcrescimosEDescontos.AddRange(item.Descontos);
                percentuaisDeAcrescimosEDescontos.Add(percentualDeAcrescimoOuDescontoTotal);

                return _descontoEntity.SomarPercentuaisDeDesconto(percentuaisDeAcrescimosEDescontos);
            }

            // Without item percentages, the effective percentage comes from prices: PrecoFinal
            // after the order-wide percentage, measured against ProdutoPrecoTabela.
            return DeterminarPercentualDeDescontoDoItem(item, percentualDeAcrescimoOuDescontoTotal);
        }

        private decimal DeterminarPercentualDeDescontoDoItem(IItemPedido item, decimal percentualDeDescontoTotal)
        {
            return ObterPercentualDeDesconto.Executar(
                DeterminarPrecoDoItemComDescontos(item, percentualDeDescontoTotal),
                item.ProdutoPrecoTabela);
        }

        private decimal DeterminarPrecoDoItemComDescontos(IItemPedido item, decimal percentualDeDescontoTotal)
        {
            // This price after the order-wide percentage is what
            // DeterminarPercentualDeDescontoDoItem converts back into a percentage relative to the
            // table price.
            return _descontoEntity.CalcularPrecoAPartirDoPercentualDeDesconto(item.PrecoFinal, percentualDeDescontoTotal);
        }
    }
}
