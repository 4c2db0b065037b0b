/*
 * Tells whether a colaborador's discount limit for a representada is blocked, meaning it is stored
 * as exactly zero. Executar requires the viewing permission, an existing configuration and a zero
 * limit, checked in that order with short-circuit. ExecutarAsync runs the same check through
 * AppTask.Run. The limit passes from the existence check to the zero test through the
 * _limiteDeDesconto field, so concurrent calls on one instance share it.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using System.Threading.Tasks;
    using Core.Colaboradores;
    using Core.Infraestrutura.Threading.Tasks;

    public class VerificarLimiteDeDescontoZeradoUsecase
    {
        private readonly IRepresentadaColaboradorGateway _representadaColaboradorGateway;
        private readonly PermiteVisualizarLimiteDeDescontoUsecase
            _permiteVisualizarLimiteDeDescontoUsecase;

        private decimal? _limiteDeDesconto;

        public VerificarLimiteDeDescontoZeradoUsecase(
            IRepresentadaColaboradorGateway representadaColaboradorGateway,
            PermiteVisualizarLimiteDeDescontoUsecase permiteVisualizarLimiteDeDescontoUsecase)
        {
            _representadaColaboradorGateway = representadaColaboradorGateway;
            this._permiteVisualizarLimiteDeDescontoUsecase = permiteVisualizarLimiteDeDescontoUsecase;
        }

        public bool Executar(int representadaID, int colaboradorID)
        {
            return TemPermissao() &&
                   ExisteLimiteDeDesconto(representadaID, colaboradorID) &&
                   IsLimiteDeDescontoBloqueado();
        }

        public async Task<bool> ExecutarAsync(int representadaID, int colaboradorID)
        {
            return await AppTask.Run(() => this.Executar(representadaID, colaboradorID));
        }

        private bool TemPermissao()
        {
            return _permiteVisualizarLimiteDeDescontoUsecase.Executar();
        }

        /// <summary>
        /// Any configuration counts as existing, even one with a null limit. A missing
        /// configuration returns false instead of throwing.
        /// </summary>
        private bool ExisteLimiteDeDesconto(int representadaID, int colaboradorID)
        {
            try
            {
                _limiteDeDesconto = _representadaColaboradorGateway.ObterLimiteDeDesconto(representadaID, colaboradorID);
                return true;
            }
            catch (ConfiguracaoDeColaboradorPorRepresentadaInexistenteException)
            {
                return false;
            }
        }

        /// <summary>
        /// A null limit compares unequal to 0, so only a stored zero counts as blocked: 0 gives
        /// true, while null or 5 give false.
        /// </summary>
        private bool IsLimiteDeDescontoBloqueado()
        {
            return _limiteDeDesconto == 0;
        }
    }
}
