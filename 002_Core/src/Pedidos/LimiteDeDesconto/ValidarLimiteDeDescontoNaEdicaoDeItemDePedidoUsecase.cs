/*
 * Checks one edited order item's discount against the colaborador's discount limit for a
 * representada, and asks the presenter to show that limit when it is exceeded. The method picks a
 * discount percentage and obtains the limit from ValidarLimiteDeDescontoUsecase, then compares the
 * two with LimiteDeDescontoEntity. When validation does not apply, the limit usecase throws
 * NaoDeveValidarLimiteDeDescontoException. That exception is swallowed, so nothing is reported.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using Core.Pedidos.Calculos;
    using Core.Pedidos.Calculos.Descontos;

    public class ValidarLimiteDeDescontoNaEdicaoDeItemDePedidoUsecase
    {
        private readonly IValidarLimiteDeDescontoPresenter _presenter;

        private readonly ValidarLimiteDeDescontoUsecase
            _validarLimiteDeDescontoUsecase;

        public ValidarLimiteDeDescontoNaEdicaoDeItemDePedidoUsecase(
            IValidarLimiteDeDescontoPresenter presenter,
            ValidarLimiteDeDescontoUsecase validarLimiteDeDescontoUsecase)
        {
            _presenter = presenter;
            _validarLimiteDeDescontoUsecase = validarLimiteDeDescontoUsecase;
        }

        public void Executar(int colaboradorId, int representadaId, IItemPedido item)
        {
            DescontoEntity descontoEntity = new DescontoEntity();
            decimal somaOsPercentuaisDeDescontoAPartirDaCollectionDeDescontos
                = descontoEntity.SomarPercentuaisDeDesconto(item.Descontos);

            // A manually changed price takes precedence. The percentage is then derived from
            // PrecoFinal against ProdutoPrecoTabela instead of the summed discount list, which is
            // computed either way.
            var percentualDeDesconto
                = ItemTevePrecoAlteradoManualmente.Executar(item)
                ? ObterPercentualDeDesconto.Executar(item.PrecoFinal, item.ProdutoPrecoTabela)
                : somaOsPercentuaisDeDescontoAPartirDaCollectionDeDescontos;

            try
            {
                decimal limiteDeDesconto =
                    _validarLimiteDeDescontoUsecase.Executar(
                        colaboradorId,
                        representadaId,
                        percentualDeDesconto);

                LimiteDeDescontoEntity limiteDeDescontoEntity =
                    new LimiteDeDescontoEntity(limiteDeDesconto);

                bool superouLimiteDeDesconto =
                    limiteDeDescontoEntity.SuperouLimiteDeDesconto(percentualDeDesconto);

                // Only an exceeded limit reaches the presenter; staying within it produces no call
                // at all.
                if (superouLimiteDeDesconto)
                {
                    _presenter.ApresentarMensagemDeErroDeLimiteDeDesconto(
                        limiteDeDesconto);
                }
            }
            catch (NaoDeveValidarLimiteDeDescontoException)
            {
            }
        }
    }
}
