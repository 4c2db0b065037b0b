/*
 * Treats represented companies as present unless the session's logged-in company is an industry;
 * the factory returns a new instance on each call.
 */
using Core.Infraestrutura.Utils;

namespace Core.Empresas.UseCases
{
    public class PossuiRepresentadaUseCase : IPossuiRepresentadaUseCase
    {
        public bool Executar() => !Sessao.sessao.EmpresaLogada.IsIndustria;
    }

    public static class PossuiRepresentadaUseCaseFactory
    {
        public static IPossuiRepresentadaUseCase Make() => new PossuiRepresentadaUseCase();
    }
}
