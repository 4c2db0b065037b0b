namespace Core.CasasDecimais
{
    public static class CamposDoPedido
    {
        public static TotalDoPedido TotalDoPedido = new TotalDoPedido();
        public static TotalDoPedidoEmProdutos TotalDoPedidoEmProdutos = new TotalDoPedidoEmProdutos();
        public static ValorFrete ValorFrete = new ValorFrete();
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Total do Pedido.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.TotalDoPedido"/>.
    /// </remarks>
    public class TotalDoPedido : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.TotalDoPedido;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Total do Pedido Em Produtos.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.TotalDoPedidoEmProdutos"/>.
    /// </remarks>
    public class TotalDoPedidoEmProdutos : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.TotalDoPedidoEmProdutos;
    }

    /// <summary>
    /// Utilizado para validar e arredondar o Valor do Frete.
    /// </summary>
    /// <remarks>
    /// Tipo: <see cref="CamposEnum.ValorFrete"/>.
    /// </remarks>
    public class ValorFrete : CampoBaseMonetario
    {
        protected override CamposEnum Campo => CamposEnum.ValorFrete;

        /// <summary>
        /// Unlike the base, a zero freight is still shown as "0,00". Only null is shown as empty.
        /// </summary>
        public override string Apresentar(decimal? valor)
        {
            if (!valor.HasValue)
            {
                return string.Empty;
            }

            return ApresentarValorMonetario.Executar(Campo, valor.Value);
        }
    }
}
