/*
 * Builds an order item's tax label: the ST text, the IPI text, or both joined by " + ". ST drops
 * out when null, zero or negative; IPI drops out only when null or zero.
 */
using System.Collections.Generic;
using Core.CasasDecimais;
using Core.Pedidos;

namespace Core.Impostos
{
    public class ApresentarTributacoesDoItem
    { 
        public static string Executar(IItemPedido item)
        {
            string retorno = ApresentarSt(item);

            if (item.ProdutoIPI.GetValueOrDefault() == 0) return retorno;

            string retornoIpi = ApresentarIpi(item);

            if (string.IsNullOrWhiteSpace(retorno))
                return retornoIpi;

            return retorno + " + " + retornoIpi;
        }

        private static string ApresentarIpi(IItemPedido item)
        {
            // Type "P" shows ProdutoIPI as a percentage; any other type, null included, shows it
            // as a currency amount.
            if (item.ProdutoTipoIPI != "P")
                return CamposDoProduto.ValorIpi.ApresentarComMoeda(item.ProdutoIPI, "0") + " IPI";

            return CamposDoProduto.AliquotaIpi.ApresentarComSimbolo(item.ProdutoIPI) + " IPI";
        }

        private static string ApresentarSt(IItemPedido item)
        {
            if (item.ST.GetValueOrDefault() <= 0) return string.Empty;

            return CamposDoProduto.St.ApresentarComSimbolo(item.ST) + " ST";
        }
    }
}
