/*
 * Answers whether the account's plan is one of a fixed set of plan codes that enable limit
 * configuration. Each Executar call rebuilds the list and reads the account again. It stores both
 * in fields that only the final comparison reads, so the three steps must run in this order.
 */
using System.Collections.Generic;
using Core.Empresas;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class PermiteVisualizarLimiteDeDescontoUsecase
    {
        private IContaGateway contaGateway;
        private List<string> planosPermitidos;
        private string planoDaConta;

        public PermiteVisualizarLimiteDeDescontoUsecase(IContaGateway contaGateway)
        {
            this.contaGateway = contaGateway;
        }

        public virtual bool Executar()
        {
            ObterPlanosPermitidos();
            ObterPlanoDaConta();

            return PlanoDaContaFazParteDosPlanosPermitidos();
        }

        private void ObterPlanosPermitidos()
        {
            planosPermitidos = new List<string>() { "H", "N", "O" };
        }

        private void ObterPlanoDaConta()
        {
            planoDaConta = contaGateway.ObterConta().Plano;
        }
        
        private bool PlanoDaContaFazParteDosPlanosPermitidos()
        {
            // An ordinal, case-sensitive string match; a null plan gives false.
            return planosPermitidos.Contains(planoDaConta);
        }
    }
}
