/*
 * Computes the total discount and total surcharge of a set of order items by comparing each item's
 * table price with its final price, both converted to reais through PrecoEmReal. The params
 * overload only forwards to the enumerable overload. That overload multiplies each unit difference
 * by the quantity and adds it to one of two running totals.
 * PoliticasComerciaisServices.EhDesconto, applied to the unit difference, picks which total
 * receives it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.PoliticasComerciais;

namespace Core.Pedidos.Calculos
{
    public static class CalculosServices
    {
        public static (decimal valorTotalDescontos, decimal valorTotalAcrescimos) CalcularValorTotalDeAcrescimoEDesconto(
            params ItemPedido[] itens)
        {
            return CalcularValorTotalDeAcrescimoEDesconto(itens.AsEnumerable());
        }

        public static (decimal valorTotalDescontos, decimal valorTotalAcrescimos) CalcularValorTotalDeAcrescimoEDesconto(
            IEnumerable<ItemPedido> itens)
        {
            decimal valorTotalDescontos;
            valorTotalDescontos = 0;
            decimal valorTotalAcrescimos;
            valorTotalAcrescimos = 0;
            
            foreach (var item in itens)
            {
                var precoTabelaDoProdutoEmReais = PrecoEmReal.Executar(item.ProdutoPrecoTabela, item.CotacaoMoeda, item.ProdutoMoeda);
                var precoFinalEmReais = PrecoEmReal.Executar(item.PrecoFinal, item.CotacaoMoeda, item.ProdutoMoeda);
                // Table price minus final price, so a lower final price gives a positive value:
                // table 10.00 and final 8.00 give 2.00.
                var diferencaDePrecoUnitario = precoTabelaDoProdutoEmReais - precoFinalEmReais;
                // With quantity 5, the 2.00 unit difference above becomes 10.00.
                var diferencaDePreco = diferencaDePrecoUnitario * item.Quantidade;
                // The branch is chosen from the unit difference, not the quantity-weighted one, so
                // quantity never changes which total an item feeds.
                if (PoliticasComerciaisServices.EhDesconto(diferencaDePrecoUnitario))
                {
                    valorTotalDescontos += diferencaDePreco;
                }
                else
                {
                    valorTotalAcrescimos += diferencaDePreco;
                }
            }

            // Items priced above table contribute negative amounts (table 10, final 12, quantity 3
            // gives -6), so the surcharge total is returned as its absolute value, 6. Discounts
            // are returned as summed.
            return (valorTotalDescontos, Math.Abs(valorTotalAcrescimos));
        }
    }
}
