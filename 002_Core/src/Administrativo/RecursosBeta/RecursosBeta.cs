/*
 * Names of beta features as stored in the recurso column. The gateway matches them against
 * database rows ignoring only case, so spelling, accents and spacing must match the stored text
 * exactly.
 */
namespace Core.Administrativo.RecursosBeta
{
    public static class RecursosBeta
    {
        /// <summary>
        /// The first two names have no platform prefix; all the others start with "Mobile - ".
        /// </summary>
        public const string ConfiguracaoSt = "Configuracao ST";
        public const string CasasDecimais = "Casas decimais";
        public const string MobileUtilizarCarregamentoOtimizadoDoCatalogo = "Mobile - Utilizar carregamento otimizado do catálogo";
        public const string MobileExibirNovosSeletoresCamposExtras = "Mobile - Exibir novos seletores para campos extras";
        public const string MobileCarregarSugestoesDeDescontosSobDemanda = "Mobile - Carregar sugestões de descontos sob demanda";
        /// <summary>
        /// The Android UI-architecture entries share one prefix and differ only in the screen named
        /// after the last dash.
        /// </summary>
        public const string MobileNovaArquiteturaUiAndroidListagemDePedidos = "Mobile - Nova arquitetura de UI Android - Listagem de Pedidos";
        public const string MobileNovaArquiteturaUiAndroidEdicaoPedido = "Mobile - Nova arquitetura de UI Android - Edição de Pedido";
        public const string MobileNovaArquiteturaUiAndroidEdicaoItemPedido= "Mobile - Nova arquitetura de UI Android - Edição Item Pedido";
        public const string MobileNovaArquiteturaUiAndroidEdicaoCliente = "Mobile - Nova arquitetura de UI Android - Edição de Cliente";
		/// <summary>
		/// From here on most features come in Android and iOS pairs that are granted separately.
		/// </summary>
		public const string MobileExibirUltimaCondicaoPagamentoDoClienteAndroid = "Mobile - Exibir última condição de pagamento utilizada pelo cliente - Android";
		public const string MobileExibirUltimaCondicaoPagamentoDoClienteiOS = "Mobile - Exibir última condição de pagamento utilizada pelo cliente - iOS";
		public const string MobileExibirLimiteCreditoAndroid = "Mobile - Exibir limite de crédito no Android";
		public const string MobileExibirLimiteCreditoiOS = "Mobile - Exibir limite de crédito no iOS";
		public const string MobileExibirNotasFiscaisAndroid = "Mobile - Exibir notas fiscais - Android";
		public const string MobileExibirNotasFiscaisiOS = "Mobile - Exibir notas fiscais - iOS";
		/// <summary>
		/// These last two exist for one platform only.
		/// </summary>
		public const string MobileNovoDetalhamentoClienteiOS = "Mobile - Nova tela de detalhamento do cliente - iOS";
		public const string MobileNovoDetalheItemOrcamentoAndroid = "Mobile - Nova tela de detalhe item orçamento - Android";
	}
}
