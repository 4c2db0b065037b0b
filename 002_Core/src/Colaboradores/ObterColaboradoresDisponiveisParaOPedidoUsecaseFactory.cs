/*
 * Assembles the order use case from SQLite gateways and the client use case factory. Every part is
 * keyed to Sessao.sessao.ColaboradorId as read when Make runs, so the session must already hold
 * the collaborator. Two team gateways are created, this one and one inside the client factory, and
 * each loads the collaborator separately.
 */
using Core.Colaboradores.Equipes;
using Core.Infraestrutura.Utils;
using Sessao = Core.Infraestrutura.Utils.Sessao;

namespace Core.Colaboradores
{
    public static class ObterColaboradoresDisponiveisParaOPedidoUsecaseFactory
    {
        public static ObterColaboradoresDisponiveisParaOPedidoUsecase Make()
        {
            var equipeGateway = EquipeGatewaySQLiteFactory.Make();
            var colaboradorGateway = ColaboradorGatewaySQLiteFactory.Make();
            var colaboradoresIdsDisponiveisParaOClienteUsecase = ObterColaboradoresDisponiveisParaOClienteUseCaseFactory.Make();

            return new ObterColaboradoresDisponiveisParaOPedidoUsecase(
                equipeGateway,
                colaboradorGateway,
                colaboradoresIdsDisponiveisParaOClienteUsecase,
                Sessao.sessao.ColaboradorId
            );
        }
    }
}
