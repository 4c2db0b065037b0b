/*
 * Decides whether a collaborator may add an acréscimo for a represented company. If the account's
 * plan does not allow limit configuration, the answer is true. Otherwise a
 * collaborator-per-representada configuration must exist, and its acréscimo maximum must not be
 * zero. The private checks share _acrescimoMaximo: the configuration lookup writes it and the
 * release check reads it, so the short-circuit order in Executar matters.
 */
using Core.Colaboradores;
using System.Threading.Tasks;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class PermiteAdicionarAcrescimoUseCase
    {
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;
        private readonly PermiteVisualizarLimiteDeDescontoUsecase _permiteVisualizarLimiteDeDescontoUsecase;
        private readonly int _representadaId;
        private readonly int _colaboradorId;

        /// <summary>
        /// Written only by ExisteConfiguracaoDeAcrescimoMaximo. A null limit stays null here and
        /// still counts as released.
        /// </summary>
        private decimal? _acrescimoMaximo;

        public PermiteAdicionarAcrescimoUseCase(IRepresentadaColaboradorGateway representadaColaboradorGateway,
            PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase,
            int representadaId,
            int colaboradorId)
        {
            _representadaColaboradorGateway = representadaColaboradorGateway;
            _permiteVisualizarLimiteDeDescontoUsecase = permiteVisualizarLimiteDeDescontoUsecase;
            _representadaId = representadaId;
            _colaboradorId = colaboradorId;
        }

        public async Task<bool> ExecutarAsync()
        {
            // Runs the synchronous check through AppTask.Run and awaits its boolean result.
            return await AppTask.Run(() =>
            {
                return Executar();
            });
        }

        public bool Executar()
        {   
            if (PossuiPlanoQuePermiteConfigurarLimiteDeAcrescimo())
            {
                // The && short-circuits, so AcrescimoEstaLiberado reads _acrescimoMaximo only
                // after the lookup has set it. A missing configuration returns false without
                // reaching it.
                return ExisteConfiguracaoDeAcrescimoMaximo() && AcrescimoEstaLiberado();
            }

            return true;
        }

        private bool PossuiPlanoQuePermiteConfigurarLimiteDeAcrescimo()
        {
            return _permiteVisualizarLimiteDeDescontoUsecase.Executar();
        }

        private bool ExisteConfiguracaoDeAcrescimoMaximo()
        {
            try
            {
                var (limiteAcrescimo, _) = _representadaColaboradorGateway.ObterLimiteDeAcrescimoEDesconto(_representadaId, _colaboradorId);
                _acrescimoMaximo = limiteAcrescimo;

                return true;
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException)
            {
                // A missing configuration blocks the acréscimo. Any other exception from the
                // gateway reaches the caller.
                return false;
            }
        }
        
        private bool AcrescimoEstaLiberado()
        {
            // This is a lifted comparison. Null != 0 is true, so an unset maximum allows the
            // acréscimo, 0 blocks it and 5 allows it.
            return _acrescimoMaximo != decimal.Zero;
        }
    }
}
