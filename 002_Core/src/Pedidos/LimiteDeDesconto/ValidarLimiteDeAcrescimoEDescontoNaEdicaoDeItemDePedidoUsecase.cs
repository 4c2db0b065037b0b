/*
 * Checks the acréscimo or desconto of one order item being edited against the collaborator's
 * limits for the represented company. It tells the presenter when a limit is exceeded and returns
 * the result. The percentage comes from the item's own percentages, or from its prices when the
 * price was changed by hand. A missing collaborator configuration makes the item count as within
 * limits.
 */
using Core.Colaboradores;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Calculos.Descontos;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase
    {
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;
        private readonly IValidarLimiteDeAcrescimoEDescontoPresenter _presenter;
        private readonly ValidarLimiteDeAcrescimoEDescontoUsecase _validarLimiteDeAcrescimoEDescontoUsecase;
        private readonly PermiteVisualizarLimiteDeDescontoUsecase _permiteVisualizarLimiteDeDescontoUsecase;

        public ValidarLimiteDeAcrescimoEDescontoNaEdicaoDeItemDePedidoUsecase(IRepresentadaColaboradorGateway representadaColaboradorGateway,
            IValidarLimiteDeAcrescimoEDescontoPresenter presenter,
            ValidarLimiteDeAcrescimoEDescontoUsecase validarLimiteDeAcrescimoEDescontoUsecase,
            PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase)
        {
            _representadaColaboradorGateway = representadaColaboradorGateway;
            _presenter = presenter;
            _validarLimiteDeAcrescimoEDescontoUsecase = validarLimiteDeAcrescimoEDescontoUsecase;
            _permiteVisualizarLimiteDeDescontoUsecase = permiteVisualizarLimiteDeDescontoUsecase;
        }

        public ResultadoValidacaoLimiteDeAcrescimoEDesconto Executar(int colaboradorId, int representadaId, IItemPedido item)
        {
            var descontoEntity = new DescontoEntity();

            var percentualDoItem = descontoEntity.SomarPercentuaisDeDesconto(item.Descontos);
            // Manually priced items ignore their percentage list. Their effective percentage is
            // derived from PrecoFinal against ProdutoPrecoTabela.
            var percentualDeDescontoOuAcrescimoTotal = Calculos.ItemTevePrecoAlteradoManualmente.Executar(item) ? 
                Calculos.Descontos.ObterPercentualDeDesconto.Executar(item.PrecoFinal, item.ProdutoPrecoTabela) :
                percentualDoItem;

            ResultadoValidacaoLimiteDeAcrescimoEDesconto resultado = null;
            // Only ConfiguracaoDeColaboradorPorRepresentadaInexistenteException becomes a result
            // below; anything else propagates.
            try
            {
                var permiteVisualizarLimite = _permiteVisualizarLimiteDeDescontoUsecase.Executar();
                var limite = _representadaColaboradorGateway.ObterLimiteDeAcrescimoEDesconto(representadaId, colaboradorId);

                resultado = _validarLimiteDeAcrescimoEDescontoUsecase.Executar(permiteVisualizarLimite, limite, percentualDeDescontoOuAcrescimoTotal);
                if (resultado.Extrapolou == Pedidos.LimiteDeDesconto.LimiteDeDescontoEnum.Acrescimo)
                {
                    // Acrescimo and Desconto results arise only from non-null limits, because a
                    // null limit never counts as exceeded. GetValueOrDefault therefore passes the
                    // real limit, not 0.
                    _presenter.ApresentarMensagemDeErroDeLimiteDeAcrescimo(resultado.Limite.GetValueOrDefault());
                }

                if (resultado.Extrapolou == Pedidos.LimiteDeDesconto.LimiteDeDescontoEnum.Desconto)
                {
                    _presenter.ApresentarMensagemDeErroDeLimiteDeDesconto(resultado.Limite.GetValueOrDefault());
                }
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException)
            {
                // A missing configuration counts as within limits, with a null Limite and no
                // presenter call.
                resultado = new ResultadoValidacaoLimiteDeAcrescimoEDesconto(Pedidos.LimiteDeDesconto.LimiteDeDescontoEnum.NaoExtrapolou);
            }

            return resultado;
        }
    }
}
