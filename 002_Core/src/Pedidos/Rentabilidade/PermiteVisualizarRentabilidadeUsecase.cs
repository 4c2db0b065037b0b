/*
 * Decides whether the account may see profitability: the account's plan must be one of the listed
 * codes, matched case-sensitively by List.Contains. The account is read once per instance and the
 * answer is cached, so later plan changes are not seen until a new instance is built.
 */
using Core.Empresas;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Rentabilidade
{
    public class PermiteVisualizarRentabilidadeUsecase
    {
        private IContaGateway contaGateway;
        private readonly List<string> planosPermitidos =  new List<string>{"O", "H"}; 
        private bool? permisaoCache;

        public PermiteVisualizarRentabilidadeUsecase(IContaGateway contaGateway)
        {
            this.contaGateway = contaGateway;
        }

        public virtual bool Executar()
        {
            if (!permisaoCache.HasValue)
            {

                var conta = contaGateway.ObterConta();
                permisaoCache = planosPermitidos.Contains(conta.Plano);
            }

            return permisaoCache.Value;
        }
    }
}
