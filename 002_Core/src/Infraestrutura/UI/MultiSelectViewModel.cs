/*
 * A select list that lets several items be selected at once. It offers queries over the selected
 * and unselected items, and bulk select and deselect helpers built on the base class's per-item
 * methods.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Infraestrutura
{
    public class MultiSelectViewModel : SelectViewModelBase
    {
        public MultiSelectViewModel(string nome) : base (nome)
        {
        }

        public MultiSelectViewModel(int id, string nome) : base (id, nome)
        {
        }

        public override bool Preenchido => Itens.Any(i => i.EstaSelecionado);

        /// <summary>
        /// Selecionados and NaoSelecionados are lazy, so they reflect the selection at the moment
        /// they are enumerated.
        /// </summary>
        public IEnumerable<SelectItemViewModel> Selecionados => Itens.Where(i => i.EstaSelecionado);

        public IEnumerable<SelectItemViewModel> NaoSelecionados => Itens.Where(i => !i.EstaSelecionado);

        public void DesselecionarTodos()
        {
            foreach(var item in Itens)
            {
                DesselecionarItem(item);
            }
        }

        public void SelecionarItens(params SelectItemViewModel[] itens)
        {
            SelecionarItens(itens.Select(i => i.Id));
        }

        public void SelecionarItens(IEnumerable<int> idsDosItens)
        {
            var ids = idsDosItens.ToList();
            ids.ForEach(SelecionarItem);
        }
    }
}
