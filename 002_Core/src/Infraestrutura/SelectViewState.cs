/*
 * An immutable snapshot of a select list, holding the selected entry and the list of entries, from
 * which SelectViewModel.AtualizarViewState rebuilds its items.
 */
using System.Collections.Generic;

namespace Core.Infraestrutura
{
    public sealed class SelectViewState
    {
        public SelectItemViewState Selecionado { get; }
        public IReadOnlyList<SelectItemViewState> Itens { get; }

        public SelectViewState(SelectItemViewState selecionado, IReadOnlyList<SelectItemViewState> itens)
        {
            Selecionado = selecionado;
            Itens = itens;
        }

        /// <summary>
        /// A one-entry state in which that entry is both the selection and the only item.
        /// </summary>
        public SelectViewState(int id, string nome)
        {
            Selecionado = new SelectItemViewState(id, nome);
            Itens = new[] {Selecionado};
        }

        public static SelectViewState CreatePlaceholder()
        {
            // One placeholder instance serves as both the selection and the sole item.
            var selecionadoPlaceholder = SelectItemViewState.CreatePlaceholder();
            return new SelectViewState(selecionadoPlaceholder, new[] {selecionadoPlaceholder});
        }
    }
}
