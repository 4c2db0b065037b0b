/*
 * Raises a quantity by one step of a sales multiple, or by one when the multiple is zero.
 */
using System;

namespace Core.Pedidos.CatalogoProdutos
{
    public static class IncrementarQuantidadeDoProduto
    {
        public static decimal Executar(decimal quantidadeAtual, decimal multiplo)
        {
            if (multiplo == decimal.Zero)
            {
                return quantidadeAtual + decimal.One;
            }
            else if (quantidadeAtual % multiplo == decimal.Zero)
            {
                return quantidadeAtual + multiplo;
            }
            else
            {
                // Quantity 7 with multiple 3 rounds 2.33 up to 3 and returns 9; an exact 6 also
                // reaches 9, through the branch above.
                int multiploAtual = (int)Math.Ceiling(quantidadeAtual / multiplo);
                return multiplo * multiploAtual;
            }
        }
    }
}
