/*
 * Pairs one variation with its list of item variations. The readonly fields fix both references at
 * construction, though the list's contents can still change.
 */
using Core.Produtos.Grades.V3;
using System.Collections.Generic;

namespace Core.Pedidos.ViewModels
{
    public class ItemGradeV3
    {
        public readonly Variacao Variacao;
        public readonly List<ItemVariacao> ItensVariacao;

        public ItemGradeV3(Variacao variacao, List<ItemVariacao> itensVariacao)
        {
            Variacao = variacao;
            ItensVariacao = itensVariacao;
        }
    }
}
