/*
 * Collects order items that were reported as having bad profitability after a discount and turns
 * them into one error message.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Core.Pedidos.Rentabilidade
{
    public class ValidarRentabilidadeRuimNosItensDoPedidoPresenterShared : IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter
    {

        /// <summary>
        /// Items accumulate for the life of the instance; nothing here removes them, so PossuiErro
        /// stays true once any item has been reported.
        /// </summary>
        private List<IItemPedido> itensComErro = new List<IItemPedido>();

        public void ItemComRentabilidadeRuim(IItemPedido item)
        {
            itensComErro.Add(item);
        }

        public virtual bool PossuiErro()
        {
            return itensComErro.Any();
        }

        /// <summary>
        /// Uses the same format as the order-wide block message: up to three items as code - name,
        /// or name alone when the code is empty, then +N item or itens for the rest; e.g. four
        /// reported items end with +1 item.
        /// </summary>
        public string ObterMensagemDeErro()
        {
            var itensParaError = itensComErro.Take(3).ToList();
            var retorno = new StringBuilder();
            foreach (var item in itensParaError)
            {
                if (item.ProdutoCodigo != "")
                    retorno.AppendFormat("\n- {0} - {1}", item.ProdutoCodigo, item.ProdutoNome);
                else
                    retorno.AppendFormat("\n- {0}", item.ProdutoNome);
            }

            var outrosItens = string.Empty;
            if (itensComErro.Count > 3)
            {
                var qtd = itensComErro.Except(itensParaError).ToList().Count;
                var itemOuItens = qtd == 1 ? "item" : "itens";
                outrosItens = string.Format("\n\n+{0} {1}", qtd, itemOuItens);
            }

            return string.Format("O desconto não pode ser aplicado porque a rentabilidade ficou ruim em alguns itens.\n{0}{1}", retorno, outrosItens);
        }
    }
}
