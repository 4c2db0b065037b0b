/*
 * Builds AbrirIndicadoresDeepLinkUsecase, which takes no dependencies and reads session state
 * itself.
 */
namespace Core.Indicadores
{
    public static class AbrirIndicadoresDeepLinkUsecaseFactory
    {
        public static AbrirIndicadoresDeepLinkUsecase Make()
        {
            return new AbrirIndicadoresDeepLinkUsecase();
        }
    }
}
