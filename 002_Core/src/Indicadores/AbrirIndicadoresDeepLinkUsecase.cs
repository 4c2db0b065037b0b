/*
 * Decides whether a deep link may open the indicators screen. Without an "indicadores" segment it
 * refuses with no message; when the company id in the first segment differs from the session's
 * logged company it refuses with a message, otherwise it allows. The message depends on the active
 * multi-account collaborator for that company: none, or one with an empty company name, means no
 * access, otherwise the user is asked to switch to that company.
 */
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Indicadores
{
    public class AbrirIndicadoresDeepLinkUsecase
    {
        private const string ParametroDosIndicadores = "indicadores";

        public (bool devePermitir, string mensagemParaBloquear) Executar(IList<string> parametrosDaUrl)
        {
            if (!TemIndicadoresNosParametrosRecebidos(parametrosDaUrl))
                return (devePermitir: false, mensagemParaBloquear: string.Empty);

            var empresaID = ObterEmpresaIDDoDeepLink(parametrosDaUrl);

            if (EmpresaRecebidaNaoEhAMesmaDaEmpresaLogada(empresaID))
                return (devePermitir: false, mensagemParaBloquear: ObterMensagemDeErro(empresaID));

            return (devePermitir: true, mensagemParaBloquear: string.Empty);
        }

        private string ObterMensagemDeErro(int empresaID)
        {
            var nomeDaEmpresa = ObterNomeDaEmpresa(empresaID);

            if (UsuarioNaoTemAcessoAEmpresa(nomeDaEmpresa))
                return IndicadoresDeepLinkPresenter.ObterMensagemDeFaltaDeAcessoAConta();

            return IndicadoresDeepLinkPresenter.ObterMensagemParaTrocaDeEmpresa(nomeDaEmpresa);
        }

        private bool UsuarioNaoTemAcessoAEmpresa(string nomeDaEmpresa)
        {
            return string.IsNullOrEmpty(nomeDaEmpresa);
        }

        private string ObterNomeDaEmpresa(int empresaID)
        {
            return ColaboradorMulticonta.BuscarAtivos()
                .FirstOrDefault(colaborador => colaborador.EmpresaID == empresaID)
                ?.NomeEmpresa;
        }

        private bool EmpresaRecebidaNaoEhAMesmaDaEmpresaLogada(int empresaID)
        {
            return Sessao.sessao.EmpresaLogada.ID != empresaID;
        }

        private int ObterEmpresaIDDoDeepLink(IList<string> pathsDaUrl)
        {
            // Index 0 exists because the "indicadores" check found at least one element; text that
            // is not a number yields 0.
            int.TryParse(pathsDaUrl[0], out var empresaID);
            return empresaID;
        }

        private bool TemIndicadoresNosParametrosRecebidos(IList<string> pathsDaUrl)
        {
            // A null list gives false through the null-conditional and the comparison with true;
            // the match is exact and case-sensitive.
            return pathsDaUrl?.Any(path => path.Equals(ParametroDosIndicadores)) == true;
        }
    }
}
