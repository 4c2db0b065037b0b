/*
 * Returns the discount limit a colaborador has for a representada when that limit should be
 * checked, and throws NaoDeveValidarLimiteDeDescontoException otherwise. Checking applies only
 * when the permission usecase allows it, the percentage is above zero and the gateway returns a
 * non-null limit. The && chain runs in that order, so the gateway is queried only after the first
 * two checks pass. The limit travels from PossuiLimiteDeDesconto to Executar through a field, so
 * concurrent calls on one instance share it.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using System;
    using Core;
    using Core.Colaboradores;
    using Core.Infraestrutura.Database;
    using Core.Infraestrutura.Threading.Tasks;

    [Obsolete("Usar ValidarLimiteDeAcrescimoEDescontoUsecase")]
    public class ValidarLimiteDeDescontoUsecase
    {
        private IRepresentadaColaboradorGateway representadaColaboradorGateway;
        private PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase;
        private decimal? limiteDeDesconto;

        public ValidarLimiteDeDescontoUsecase(
            PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase,
            IRepresentadaColaboradorGateway representadaColaboradorGateway)
        {
            this.permiteVisualizarLimiteDeDescontoUsecase = permiteVisualizarLimiteDeDescontoUsecase;
            this.representadaColaboradorGateway = representadaColaboradorGateway;
        }
        
        /// <summary>
        /// A percentage of 0 or below throws without touching the gateway. A 12 percent discount
        /// with a stored limit of 10 returns 10, leaving the comparison to the caller.
        /// </summary>
        public virtual decimal Executar(int colaboradorID, int representadaID, decimal percentualDeDesconto)
        {
            if (this.DeveValidarLimiteDeDesconto(representadaID, colaboradorID, percentualDeDesconto))
                return limiteDeDesconto.Value;

            throw new NaoDeveValidarLimiteDeDescontoException();
        }

        private bool TemPermissao()
        {
            return this.permiteVisualizarLimiteDeDescontoUsecase.Executar();
        }

        /// <summary>
        /// A missing colaborador and representada configuration counts as having no limit, the same
        /// as a null limit from the gateway.
        /// </summary>
        private bool PossuiLimiteDeDesconto(int representadaID, int colaboradorID)
        {
            try
            {
                this.limiteDeDesconto = this.representadaColaboradorGateway.ObterLimiteDeDesconto(representadaID, colaboradorID);

                return this.limiteDeDesconto.HasValue;
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException ex)
            {
                return false;
            }
        }

        private bool PercentualDeDescontoForMaiorQueZero(decimal percentualDeDesconto)
        {
            return percentualDeDesconto > decimal.Zero;
        }

        private bool DeveValidarLimiteDeDesconto(
            int representadaID,
            int colaboradorID,
            decimal percentualDeDesconto)
        {
            return this.TemPermissao() 
                && this.PercentualDeDescontoForMaiorQueZero(percentualDeDesconto) 
                && this.PossuiLimiteDeDesconto(representadaID, colaboradorID);
        }
    }
}
