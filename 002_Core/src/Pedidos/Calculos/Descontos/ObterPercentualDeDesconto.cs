namespace Core.Pedidos.Calculos.Descontos
{
    public static class ObterPercentualDeDesconto
    {
        /// <summary>
        /// Discount of the final price against the base price, in percent: 100 − final × 100 /
        /// base. Example: final 85 on base 100 gives 15; final 110 gives −10 (a surcharge). A base
        /// of 0 gives 0, as in ModeloPedido.CalcularDescontoMedioDoPedido. Not rounded.
        /// </summary>
        public static decimal Executar(decimal precoFinal, decimal precoBase)
        {
            if (precoBase == 0)
                return 0;

            return 100 - ((precoFinal * 100) / precoBase);
        }
    }
}
