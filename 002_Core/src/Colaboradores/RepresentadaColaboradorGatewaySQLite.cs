/*
 * Reads per-company collaborator settings. Every lookup finds the row by representadaID and
 * colaboradorID through the base Obter. The two limit methods treat a missing row differently:
 * ObterLimiteDeDesconto always throws. ObterLimiteDeAcrescimoEDesconto returns (null, null) for an
 * administrator and throws for anyone else. PodeAcessar turns the same lookup into a yes or no
 * answer.
 */
using Core.Infraestrutura.Database;

namespace Core.Colaboradores
{
    public class RepresentadaColaboradorGatewaySQLite : Gateway<RepresentadaColaborador>, IRepresentadaColaboradorGateway
    {
        private readonly IColaboradorGateway _colaboradorGateway;
        
        public RepresentadaColaboradorGatewaySQLite(IColaboradorGateway colaboradorGateway)
        {
            _colaboradorGateway = colaboradorGateway;
        }
        
        public RepresentadaColaborador ObterRepresentadaColaborador(int representadaID, int colaboradorID)
        {
            return Obter(colab => colab.RepresentadaID == representadaID && colab.ColaboradorID == colaboradorID);
        }

        /// <summary>
        /// Throws when no row exists, even for an administrator. Only the discount limit is
        /// returned.
        /// </summary>
        public decimal? ObterLimiteDeDesconto(int representadaID, int colaboradorID)
        {
            var colaboradorPorRepresentada = ObterRepresentadaColaborador(representadaID, colaboradorID);

            if (colaboradorPorRepresentada == null)
            {
                throw new ConfiguracaoDeColaboradorPorRepresentadaInexistenteException(colaboradorID, representadaID);
            }

            return colaboradorPorRepresentada.DescontoMaximo;
        }

        public (decimal?, decimal?) ObterLimiteDeAcrescimoEDesconto(int representadaID, int colaboradorID)
        {
            var colaboradorPorRepresentada = ObterRepresentadaColaborador(representadaID, colaboradorID);

            if (colaboradorPorRepresentada == null)
            {
                // The collaborator is loaded only when the row is missing, to decide between the
                // administrator result and the exception.
                var colaborador = _colaboradorGateway.BuscarPorId(colaboradorID);
                if (colaborador.Administrador)
                {
                    return (null, null);
                }

                throw new ConfiguracaoDeColaboradorPorRepresentadaInexistenteException(colaboradorID, representadaID);
            }

            // Tuple order is (surcharge, discount). Example: a row with AcrescimoMaximo 5 and
            // DescontoMaximo 10 gives (5, 10).
            return (colaboradorPorRepresentada.AcrescimoMaximo, colaboradorPorRepresentada.DescontoMaximo);
        }
        
        /// <summary>
        /// Returns false for representadaID 0 or a null collaborator before any query runs.
        /// Administrators pass without a row, and others pass only if a row exists.
        /// </summary>
        public bool PodeAcessar(int representadaID, Colaborador colaborador)
        {
            if (representadaID == 0)
            {
                return false;
            }
            
            if (colaborador == null)
            {
                return false;
            }

            if (colaborador.Administrador)
            {
                return true;
            }

            return ObterRepresentadaColaborador(representadaID, colaborador.ID) != null;
        }        
    }
}
