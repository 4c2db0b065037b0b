/*
 * Static shortcuts that check each named beta feature for the company in the current session.
 * Every call builds a fresh gateway from Sessao.sessao.EmpresaLogada.ID, so the company is read at
 * call time and a logged-in company must exist in the session. Answers are still shared through
 * the gateway's cache, whose key includes the company ID.
 */
using Core.Infraestrutura.Utils;

namespace Core.Administrativo.RecursosBeta
{
    public static class AcessoRecursoBetaServices
    {
        /// <summary>
        /// The gateway holds only the company ID, so creating one per call keeps no state between
        /// checks.
        /// </summary>
        private static AcessoRecursoBetaGateway ObterGateway()
        {
            return new AcessoRecursoBetaGateway(Sessao.sessao.EmpresaLogada.ID);
        }

        /// <summary>
        /// Each method passes one constant from RecursosBeta and the method name follows the
        /// constant, so a new feature means a new constant there and a new method here.
        /// </summary>
        public static bool TemAcessoAoRecursoConfiguracaoSt()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.ConfiguracaoSt);

        public static bool TemAcessoAoRecursoCasasDecimais()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.CasasDecimais);

        public static bool TemAcessoAoRecursoMobileUtilizarCarregamentoOtimizadoDoCatalogo()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileUtilizarCarregamentoOtimizadoDoCatalogo);

        public static bool TemAcessoAoRecursoMobileExibirNovosSeletoresCamposExtras()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirNovosSeletoresCamposExtras);

        public static bool TemAcessoAoRecursoMobileCarregarSugestoesDeDescontosSobDemanda()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileCarregarSugestoesDeDescontosSobDemanda);

        /// <summary>
        /// Order list, order editing, order item editing and client editing are separate grants, so
        /// each Android screen on the new UI architecture can be turned on by itself.
        /// </summary>
        public static bool TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidListagemDePedidos()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileNovaArquiteturaUiAndroidListagemDePedidos);

        public static bool TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidEdicaoPedido()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileNovaArquiteturaUiAndroidEdicaoPedido);

        public static bool TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidEdicaoItemPedido()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileNovaArquiteturaUiAndroidEdicaoItemPedido);

        public static bool TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidEdicaoCliente()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileNovaArquiteturaUiAndroidEdicaoCliente);

        /// <summary>
        /// Android and iOS variants are separate grants for the same feature, so each platform is
        /// turned on independently.
        /// </summary>
        public static bool TemAcessoAoRecursoMobileExibirUltimaCondicaoPagamentoDoClienteAndroid()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirUltimaCondicaoPagamentoDoClienteAndroid);

        public static bool TemAcessoAoRecursoMobileExibirUltimaCondicaoPagamentoDoClienteiOS()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirUltimaCondicaoPagamentoDoClienteiOS);

        public static bool TemAcessoAoRecursoMobileExibirLimiteCreditoAndroid()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirLimiteCreditoAndroid);

        public static bool TemAcessoAoRecursoMobileExibirLimiteCreditoiOS()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirLimiteCreditoiOS);

        public static bool TemAcessoAoRecursoMobileExibirNotasFiscaisAndroid()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirNotasFiscaisAndroid);

        /// <summary>
        /// The method name ends in Ios while the constant ends in iOS; both refer to the same iOS
        /// feature.
        /// </summary>
        public static bool TemAcessoAoRecursoMobileExibirNotasFiscaisIos()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileExibirNotasFiscaisiOS);

        public static bool TemAcessoAoRecursoMobileNovoDetalhamentoClienteiOS()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileNovoDetalhamentoClienteiOS);

        public static bool TemAcessoAoRecursoMobileNovoDetalheItemOrcamentoAndroid()
            => ObterGateway().TemAcessoARecurso(RecursosBeta.MobileNovoDetalheItemOrcamentoAndroid);
    }
}
