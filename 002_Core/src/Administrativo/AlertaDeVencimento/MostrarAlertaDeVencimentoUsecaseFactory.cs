/*
 * Builds the due-date alert use case with an SQLite account gateway scoped to the collaborator's
 * ContaID; the caller supplies the presenter and then calls Executar.
 */
using Core.Colaboradores;
using Core.Empresas;

namespace Core.Administrativo.AlertaDeVencimento
{
    public static class MostrarAlertaDeVencimentoUsecaseFactory
    {
        public static MostrarAlertaDeVencimentoUsecase Make(IColaborador colaboradorLogado, IExibirAlertaDeVencimentoPresenter presenter)
        {
            var gatewayDaConta = ContaGatewaySQLiteFactory.Make(colaboradorLogado.ContaID);
            return new MostrarAlertaDeVencimentoUsecase(presenter, colaboradorLogado, gatewayDaConta);
        }
    }
}
