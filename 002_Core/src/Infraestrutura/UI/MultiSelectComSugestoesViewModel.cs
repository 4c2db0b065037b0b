/*
 * Pairs a multi-select with a single-select list of suggestions, built from its unselected items
 * and kept in step through events. Selecting an item in the multi-select removes it from the
 * suggestions, and deselecting adds it back. Picking a suggestion selects that item in the
 * multi-select. Items are always looked up by Id in the multi-select.
 */
using System;

namespace Core.Infraestrutura
{
    public class MultiSelectComSugestoesViewModel : IDisposable
    {
        public SelectViewModel SugestoesViewModel { get; }

        public MultiSelectViewModel MultiSelectViewModel { get; }

        public MultiSelectComSugestoesViewModel(MultiSelectViewModel multiSelect)
        {
            MultiSelectViewModel = multiSelect;
            // The suggestions list reuses the multi-select's Id and Nome.
            SugestoesViewModel = new SelectViewModel(MultiSelectViewModel.Id, MultiSelectViewModel.Nome, false);

            // Handlers are attached before the suggestions are filled, and the fill takes the
            // items that are unselected at construction time.
            SetupMultiSelectViewModel();
            SetupSugestoesViewModel();
        }

        private void SetupSugestoesViewModel()
        {
            SugestoesViewModel.AdicionarItens(MultiSelectViewModel.NaoSelecionados);
            SugestoesViewModel.ItemSelecionado += SugestoesViewModelOnItemSelecionado;
        }

        private void SetupMultiSelectViewModel()
        {
            MultiSelectViewModel.ItemSelecionado += MultiSelectViewModelOnItemSelecionado;
            MultiSelectViewModel.ItemDesselecionado += MultiSelectViewModelOnItemDesselecionado;
        }

        private void MultiSelectViewModelOnItemSelecionado(object sender, ItemEventArgs e)
        {
            SelectItemViewModel selectItem = ObterPorId(e.ItemId);
            SugestoesViewModel.RemoverItem(selectItem);
        }

        private void MultiSelectViewModelOnItemDesselecionado(object sender, ItemEventArgs e)
        {
            SelectItemViewModel selectItem = ObterPorId(e.ItemId);
            SugestoesViewModel.AdicionarItem(selectItem);
        }

        private void SugestoesViewModelOnItemSelecionado(object sender, ItemEventArgs e)
        {
            SelectItemViewModel selectItem = ObterPorId(e.ItemId);
            MultiSelectViewModel.SelecionarItem(selectItem);
        }

        private SelectItemViewModel ObterPorId(int id)
        {
            return MultiSelectViewModel.ObterPorId(id);
        }

        /// <summary>
        /// Detaches all three handlers, then disposes both view models, including the multi-select
        /// passed to the constructor, which this object therefore owns.
        /// </summary>
        public void Dispose()
        {
            SugestoesViewModel.ItemSelecionado -= SugestoesViewModelOnItemSelecionado;
            MultiSelectViewModel.ItemSelecionado -= MultiSelectViewModelOnItemSelecionado;
            MultiSelectViewModel.ItemDesselecionado -= MultiSelectViewModelOnItemDesselecionado;

            SugestoesViewModel.Dispose();
            MultiSelectViewModel.Dispose();
        }
    }
}
