/*
 * Decides whether an order total meets a payment condition's minimum value. The minimum is
 * enforced only for plans whose permissions include the minimum-value feature. The static texts
 * form a message whose placeholders take the product total, the minimum and the condition name.
 */
namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public class VerificarValorMinimoCondicaoDePagamentoUsecase : IVerificarValorMinimoCondicaoDePagamentoUsecase
    {
        public static string TituloMensagemValidacao = "Atenção";
        public static string DescricaoMensagemValidacao = @"Devido a descontos concedidos neste pedido, o total em produtos ({0}) ficou abaixo do valor mínimo ({1}) da condição de pagamento {2}. Para continuar, adicione mais itens ao pedido ou selecione outra condição de pagamento disponível.";
        public static string BotaoMensagemValidacao = "Ok";

        private string tipoPlano;

        public VerificarValorMinimoCondicaoDePagamentoUsecase(string tipoPlano)
        {
            this.tipoPlano = tipoPlano;
        }

        /// <summary>
        /// True when the plan lacks the permission, when no minimum is set, or when the total is at
        /// least the minimum. For example, a total of 100 against a minimum of 100 passes, while
        /// 99.99 fails. Virtual, so subclasses can change the rule.
        /// </summary>
        public virtual bool Executar(decimal totalSEMIPIST, decimal? valorMinimo) 
        {
            return !PossuiPermissaoCondicaoValorMinimo() || PossuiTotalValidoCondicaoDePagamento(totalSEMIPIST, valorMinimo);
        }

        private bool PossuiPermissaoCondicaoValorMinimo()
        {
            // Builds a new PermissaoEntity from the plan on every call; nothing is cached between
            // checks.
            var permissaoEntity = new Administrativo.PermissaoEntity(tipoPlano);
            return permissaoEntity.ValorMinimoPorCondicaoDePagamento;
        }

        private bool PossuiTotalValidoCondicaoDePagamento(decimal totalSEMIPIST, decimal? valorMinimo)
        {
            return valorMinimo.HasValue ? totalSEMIPIST >= valorMinimo.GetValueOrDefault() : true;
        }
    }
}
