/*
 * User-facing texts for opening indicators from a deep link; the two refusal messages are internal
 * to this assembly, and the switch message puts the company name on its own line.
 */
namespace Core.Indicadores
{
    public static class IndicadoresDeepLinkPresenter
    {
        public static string ObterMensagemDeCarregando()
        {
            return "Abrindo indicadores";
        }

        internal static string ObterMensagemDeFaltaDeAcessoAConta()
        {
            return $"Você não tem acesso a esta conta.";
        }

        internal static string ObterMensagemParaTrocaDeEmpresa(string nomeDaEmpresa)
        {
            return $"Para ver esse indicador você precisa trocar para a empresa: \n{nomeDaEmpresa}";
        }
    }
}
