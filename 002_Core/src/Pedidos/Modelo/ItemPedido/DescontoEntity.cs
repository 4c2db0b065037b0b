/*
 * Combines stacked percentage discounts into one equivalent percentage, and takes a given
 * percentage off a price.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Modelo.ItemPedido;

public static class DescontoEntity
{
    public static decimal CalcularPercentualDeDescontoTotal(IEnumerable<decimal>? descontos)
    {
        if (descontos == null)
            return 0;

        var discountArray = descontos as decimal[] ?? descontos.ToArray();

        if (discountArray.Length == 0)
            return 0M;

        var result = 100M;

        // Each discount applies to what is left after the earlier ones: 10 and 20 give 100 × 0.9 ×
        // 0.8 = 72, so 28 percent, not 30.
        foreach (var discount in discountArray)
            result *= 1 - discount / 100;

        return 100 - result;
    }

    public static decimal CalcularPrecoAPartirDoPercentualDeDesconto(decimal preco, decimal percentualDeDesconto)
        => percentualDeDesconto == 0 ? preco : preco - (preco * percentualDeDesconto) / 100;
}
