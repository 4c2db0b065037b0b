/*
 * Exception carrying the items whose profitability came out bad. Its Portuguese user-facing
 * message is built on each read from that list: at most three items are listed, and the rest are
 * summarised as a count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.Pedidos.Rentabilidade
{
    public class BloqueioDeItensComRentabilidadeRuimException : Exception
    {

        public List<InformacoesDoItemComRentabilidadeRuim> ItemComRentabilidadeRuim { get; }

        public BloqueioDeItensComRentabilidadeRuimException(List<InformacoesDoItemComRentabilidadeRuim> informacoesDoItemComRentabilidadeRuim)
        {
            ItemComRentabilidadeRuim = informacoesDoItemComRentabilidadeRuim;
        }

        public override string Message
        {
            get
            {
                // Only the first three items are printed, each as a line "- Codigo - Nome", or "-
                // Nome" when the code is an empty string.
                var itensPrimeiros = ItemComRentabilidadeRuim.Take(3).ToList();

                StringBuilder produtosDescricao = new StringBuilder();

                foreach (var itemComRentabilidadeRuim in itensPrimeiros)
                {
                    if (itemComRentabilidadeRuim.Codigo != "")
                    {
                        produtosDescricao.AppendFormat("\n- {0} - {1}", itemComRentabilidadeRuim.Codigo, itemComRentabilidadeRuim.Nome);
                    }
                    else
                    {
                        produtosDescricao.AppendFormat("\n- {0}", itemComRentabilidadeRuim.Nome);
                    }
                }

                var sufixo = string.Empty;
                if (ItemComRentabilidadeRuim.Count > 3)
                {
                    // Example: five distinct items give the suffix "+2 itens", and a count of one
                    // uses the singular. Except returns distinct elements not found by equality in
                    // the listed ones, so repeated entries lower this count.
                    var quantidade = ItemComRentabilidadeRuim.Except(itensPrimeiros).ToList().Count;

                    var itemOuItens = quantidade == 1 ? "item" : "itens";
                    sufixo = string.Format("\n\n+{0} {1}", quantidade, itemOuItens);
                }

                return string.Format("A operação não pode ser realizada porque a rentabilidade ficou ruim nos seguintes itens:\n{0}{1}", produtosDescricao, sufixo);
            }
        }
    }
}
