/*
 * Decides whether a collaborator may add a desconto for a represented company. When the account's
 * plan does not enable limit configuration, the answer is true. Otherwise a
 * collaborator-per-representada configuration must exist, and its desconto maximum must differ
 * from zero. _descontoMaximo is shared state: the configuration lookup fills it and the release
 * check reads it, which is why the lookup runs first.
 */
using System.Threading.Tasks;
using Core.Colaboradores;
using Core.Infraestrutura.Threading.Tasks;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class PermiteAdicionarDescontoUseCase
    {
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;
        private readonly PermiteVisualizarLimiteDeDescontoUsecase _permiteVisualizarLimiteDeDescontoUsecase;
        private readonly int _representadaId;
        private readonly int _colaboradorId;

        /// <summary>
        /// Set only by ExisteConfiguracaoDeDescontoMaximo. A null limit is kept as null and counts
        /// as released.
        /// </summary>
        private decimal? _descontoMaximo;

        public PermiteAdicionarDescontoUseCase(IRepresentadaColaboradorGateway representadaColaboradorGateway,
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
            // Wraps Executar in AppTask.Run and awaits the boolean it returns.
            return await AppTask.Run(() =>
            {
                return Executar();
            });
        }

        public bool Executar()
        {
            if (PossuiPlanoQuePermiteConfigurarLimiteDeDesconto())
            {
                // Short-circuit evaluation keeps DescontoEstaLiberado from reading _descontoMaximo
                // before the lookup has stored it.
                return ExisteConfiguracaoDeDescontoMaximo() && DescontoEstaLiberado();
            }

            return true;
        }

        private bool PossuiPlanoQuePermiteConfigurarLimiteDeDesconto()
        {
            return _permiteVisualizarLimiteDeDescontoUsecase.Executar();
        }

        private bool ExisteConfiguracaoDeDescontoMaximo()
        {
            try
            {
                // The second tuple element is the desconto limit; the first, the acréscimo limit,
                // is discarded.
                var (_, limiteDesconto) = _representadaColaboradorGateway.ObterLimiteDeAcrescimoEDesconto(_representadaId, _colaboradorId);
                _descontoMaximo = limiteDesconto;

                return true;
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException)
            {
                // No configuration means no desconto. Other gateway exceptions propagate.
                return false;
            }
        }

        private bool DescontoEstaLiberado()
        {
            // Null != 0 is true, so a missing maximum allows the desconto. For example, 0 blocks
            // it and 7.5 allows it.
            return _descontoMaximo != decimal.Zero;
        }
    }
}
