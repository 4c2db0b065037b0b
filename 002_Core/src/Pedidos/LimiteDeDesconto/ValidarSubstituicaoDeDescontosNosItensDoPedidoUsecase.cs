/*
 * Validates a new set of discount percentages for an order's items by summing them and comparing
 * the sum with the colaborador's limit for a representada. ValidarLimiteDeDescontoUsecase supplies
 * the limit, or throws when validation does not apply. DeveValidarLimiteDeDesconto turns that
 * exception into false, and otherwise stores the limit in a field that SuperouLimiteDeDesconto
 * then reads, so the two must run in that order.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using System.Collections.Generic;

    public class ValidarSubstituicaoDeDescontosNosItensDoPedidoUsecase
    {
        private IValidarLimiteDeDescontoNaSubstituicaoDeDescontosNosItensDoPedidoPresenter presenter;
        private ValidarLimiteDeDescontoUsecase validarLimiteDeDescontoUsecase;
        private decimal limiteDeDesconto;

        public ValidarSubstituicaoDeDescontosNosItensDoPedidoUsecase(
            IValidarLimiteDeDescontoNaSubstituicaoDeDescontosNosItensDoPedidoPresenter presenter,
            ValidarLimiteDeDescontoUsecase validarLimiteDeDescontoUsecase)
        {
            this.presenter = presenter;
            this.validarLimiteDeDescontoUsecase = validarLimiteDeDescontoUsecase;
        }

        public void Executar(int colaboradorID, int representadaID, List<decimal> descontos)
        {
            var somaPercentuaisDeDesconto = this.SomarPercentuaisDeDesconto(descontos);

            // The && short-circuit ensures this call set limiteDeDesconto before the comparison
            // reads it. The presenter is told only when the sum exceeds the limit.
            if (this.DeveValidarLimiteDeDesconto(colaboradorID, representadaID, somaPercentuaisDeDesconto) 
                && this.SuperouLimiteDeDesconto(somaPercentuaisDeDesconto))
            {
                this.presenter.SuperouLimiteDeDesconto(this.limiteDeDesconto);
            }
        }

        private bool DeveValidarLimiteDeDesconto(int colaboradorID, int representadaID, decimal percentualDeDesconto)
        {
            try
            {
                this.limiteDeDesconto =
                    this.validarLimiteDeDescontoUsecase.Executar(colaboradorID, representadaID, percentualDeDesconto);

                return true;
            }
            catch (NaoDeveValidarLimiteDeDescontoException ex)
            {
                return false;
            }
        }

        /// <summary>
        /// The summing rule belongs to DescontoEntity, the same one the item edit check uses on an
        /// item's discount list.
        /// </summary>
        private decimal SomarPercentuaisDeDesconto(List<decimal> descontos)
        {
            return new DescontoEntity().SomarPercentuaisDeDesconto(descontos);
        }

        private bool SuperouLimiteDeDesconto(decimal percentualDeDesconto)
        {
            return new LimiteDeDescontoEntity(limiteDeDesconto).SuperouLimiteDeDesconto(percentualDeDesconto);
        }
    }
}
