/*
 * Lowers a quantity by one step of a sales multiple, snapping an off-grid quantity down to the
 * previous multiple, and never returns below zero.
 */
using System;

namespace Core.Pedidos.CatalogoProdutos
{
    public static class DecrementarQuantidadeDoProduto
    {
        public static decimal Executar(decimal quantidadeAtual, decimal multiplo)
        {
            if (multiplo == decimal.Zero)
            {
                return RetornaZeroSeForNegativo(quantidadeAtual - decimal.One);
            }
            else if (quantidadeAtual % multiplo == decimal.Zero)
            {
                return RetornaZeroSeForNegativo(quantidadeAtual - multiplo);
            }
            else
            {
                // Off-grid case: quantity 7 with multiple 3 floors 2.33 to 2 and returns 6, while
                // quantity 1 with multiple 3 returns 0.
                int multiploAtual = (int)Math.Floor(quantidadeAtual / multiplo);
                return RetornaZeroSeForNegativo(multiplo * multiploAtual);
            }
        }

        private static decimal RetornaZeroSeForNegativo(decimal valor)
        {
            if (valor < decimal.Zero)
            {
                return decimal.Zero;
            }

            return valor;
        }
    }
}
