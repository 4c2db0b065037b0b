/*
 * Builds the released-tables use case for the current session. The account ID comes from the
 * session's logged company and the collaborator ID from the session, so a session must be active
 * when Make is called.
 */
using Core.Clientes;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;

namespace Core.TabelasDePreco
{
    public static class ListarTabelasDePrecoLiberadasUsecaseFactory
    {
        public static ListarTabelasDePrecoLiberadasUsecase Make()
        {
            var contaID = Sessao.sessao.EmpresaLogada.ID;
            var clienteTabelaPrecoGateway = ClienteTabelaPrecoSQLiteGatewayFactory.Make(contaID);
            var tabelaPrecoGateway = TabelaPrecoSQLiteGatewayFactory.Make(contaID);
            var colaboradorTabelaPrecoGateway = ColaboradorTabelaPrecoSQLiteGatewayFactory.Make(contaID, Sessao.sessao.ColaboradorId);

            return new ListarTabelasDePrecoLiberadasUsecase(clienteTabelaPrecoGateway, tabelaPrecoGateway, colaboradorTabelaPrecoGateway);
        }
    }
}
