/*
 * Builds the database-recovery use case with the alert view from AlertViewFactory and the given
 * connection checker.
 */
using Core.Infraestrutura.UI;

namespace Core.Infraestrutura
{
    public static class RecriarBancoCorrompidoUsecaseFactory
    {
        public static RecriarBancoCorrompidoUsecase Make(IConexaoInternet conexaoInternet)
        {
            return new RecriarBancoCorrompidoUsecase(AlertViewFactory.Make(), conexaoInternet);
        }
    }
}
