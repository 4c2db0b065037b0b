/*
 * Collects discount limit failures reported during validation and turns them into one error
 * message. SuperouLimiteDeDesconto flags a failure of the whole discount, and
 * ItemQueSuperouLimiteDeDesconto adds per-item failures. Each call overwrites the stored limit, so
 * the message shows the last limit reported. PossuiErro is true after either kind of failure.
 * ObterMensagemDeErro gives the whole-discount message whenever that was flagged, even if items
 * were also added.
 */
namespace Core.Pedidos.LimiteDeDesconto
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public class ValidarLimiteDeDescontoNosItensDoPedidoPresenterShared
    {
        private decimal limiteDeDesconto;
        private bool superouLimiteDeDesconto;
        private List<IItemPedido> itensComErro = new List<IItemPedido>();

        public void SuperouLimiteDeDesconto(decimal limiteDeDesconto)
        {
            this.limiteDeDesconto = limiteDeDesconto;
            this.superouLimiteDeDesconto = true;
        }

        public void ItemQueSuperouLimiteDeDesconto(decimal limiteDeDesconto, IItemPedido item)
        {
            this.limiteDeDesconto = limiteDeDesconto;
            this.itensComErro.Add(item);
        }

        public bool PossuiErro()
        {
            return this.superouLimiteDeDesconto || this.itensComErro.Any();
        }

        public string ObterMensagemDeErro()
        {
            return this.superouLimiteDeDesconto
                ? this.GerarMensagemDeLimiteDeDesconto()
                : this.GerarMensagemDeItensQueSuperaramLimiteDeDesconto();
        }

        private string GerarMensagemDeLimiteDeDesconto()
        {
            return $"O desconto não pode ser aplicado porque ele é maior que o limite permitido de {this.limiteDeDesconto}%.";
        }

        private string GerarMensagemDeItensQueSuperaramLimiteDeDesconto()
        {
            // Only the first three failing items are listed by name; the rest are summarized as a
            // count below the list.
            var subSetItens = this.itensComErro.Take(3).ToList();

            StringBuilder itensString = new StringBuilder();
            foreach (IItemPedido item in subSetItens)
            {
                // Only an exactly empty code drops the code prefix; a null code still takes the
                // first format.
                if (item.ProdutoCodigo != "")
                    itensString.AppendFormat("\n- {0} - {1}", item.ProdutoCodigo, item.ProdutoNome);
                else
                    itensString.AppendFormat("\n- {0}", item.ProdutoNome);
            }

            var qntDeItensRestantes = "";
            if (this.itensComErro.Count > 3)
            {
                // With five failing items, three are listed and this produces "+2 itens"; with
                // four, it produces "+1 item". Except yields distinct items not among the first
                // three, so an item added more than once is counted once.
                int restantes = this.itensComErro.Except(subSetItens).ToList().Count;
                qntDeItensRestantes = $"+{restantes} {(restantes == 1 ? "item" : "itens")}";
            }

            return $"O desconto não pode ser aplicado porque ele é maior que o limite permitido de {this.limiteDeDesconto}% em alguns itens.\n{itensString}\n\n{qntDeItensRestantes}";
        }
    }
}
