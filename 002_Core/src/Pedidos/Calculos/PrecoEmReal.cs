namespace Core.Pedidos.Calculos
{
    /// <summary>
    /// Converts a price in the item's currency to reais.
    /// </summary>
    public static class PrecoEmReal
    {
        /// <summary>
        /// Same rule as ItemPedido.ValorCotacao: a non-positive rate, or currency "0" (the real),
        /// leaves the price as it is; otherwise the price is multiplied by the rate. Example: 10
        /// at a rate of 5.2 gives 52. Not rounded.
        /// </summary>
        public static decimal Executar(decimal preco, decimal cotacao, string moeda)
        {
            if (cotacao <= 0 || moeda == "0")
                return preco;

            return preco * cotacao;
        }
    }
}
