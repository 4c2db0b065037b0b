/*
 * Binds a multi-select view model to a chip group and an autocomplete input. Selected items appear
 * as chips keyed by their item view model. Chips are added and removed only in response to the
 * view model's ItemSelecionado and ItemDesselecionado events; a chip's close action only asks the
 * view model to deselect. Suggestions come from a SelectView over the input, and picking one or
 * changing focus clears the typed text. Inflate builds the layout the constructor expects, and
 * Make wraps the plain view model before construction.
 */
using Core.Infraestrutura;
using System.Collections.Generic;
using Android.Content;
using Android.Views;
using Google.Android.Material.Chip;
using AndroidX.AppCompat.Widget;
using Android.Widget;
using App.Droid.Extensions;
using System;
using System.Linq;
using View = Android.Views.View;

namespace App.Droid.Views
{
    public class MultiSelectView
    {
        readonly Context _context;
        readonly LayoutInflater _layoutInflater;
        readonly ChipGroup _chipGroup;
        /// <summary>
        /// Maps each selected item to its chip: Add throws on an item that already has a chip, and
        /// RemoverChip throws for an item without one.
        /// </summary>
        Dictionary<SelectItemViewModel, Chip> _chips;
        SelectView _sugestoesView;

        public AppCompatAutoCompleteTextView InputView { get; }
        public MultiSelectComSugestoesViewModel ViewModel { get; }

        /// <summary>
        /// rootView must contain the label, chip group and input ids read below, as the layout from
        /// Inflate does.
        /// </summary>
        MultiSelectView(MultiSelectComSugestoesViewModel viewModel, View rootView, Context context)
        {
            _context = context;
            ViewModel = viewModel;

            rootView.FindViewById<TextView>(Resource.Id.txt_label).Text = ViewModel.MultiSelectViewModel.Nome;

            this._chipGroup = rootView.FindViewById<ChipGroup>(Resource.Id.base_multi_select_chip_group);
            InputView = rootView.FindViewById<AppCompatAutoCompleteTextView>(Resource.Id.base_multi_select_input_view);
            _layoutInflater = LayoutInflater.FromContext(_chipGroup.Context);

            Inicializar();
        }

        public static MultiSelectView Make(MultiSelectViewModel viewModel, ViewGroup view, Context context)
        {
            return new MultiSelectView(new MultiSelectComSugestoesViewModel(viewModel), view, context);
        }

        public static ViewGroup Inflate(LayoutInflater inflater)
        {
            return (ViewGroup)inflater.Inflate(Resource.Layout.base_multi_select_input_chip, null);
        }

        void Inicializar()
        {
            // Unsubscribing first stops a repeated Inicializar from attaching its handlers twice;
            // on the first run _sugestoesView is still null, hence the check inside
            // DesassinarEventos.
            DesassinarEventos();

            // Capacity is the total item count, an upper bound on the number of selected chips.
            _chips = new Dictionary<SelectItemViewModel, Chip>(ViewModel.MultiSelectViewModel.Itens.Count);
            _chipGroup.RemoveAllViews();
            foreach (var chip in ViewModel.MultiSelectViewModel.Selecionados)
            {
                AdicionarChip(chip);
            }

            _sugestoesView = new SelectView(ViewModel.SugestoesViewModel, InputView, _context, null);

            AssinarEventos();
        }

        public void AtribuirValorParaPropriedadeEnabled(bool enabled)
        {
            InputView.Enabled = enabled;
            // Only chips that exist now change; chips created later keep their default enabled
            // state.
            foreach(Chip chip in _chips.Values)
            {
                chip.Enabled = enabled;
            }
        }

        private void AdicionarChip(SelectItemViewModel chipViewModel)
        {
            var chip = CriarChip(chipViewModel);
            _chips.Add(chipViewModel, chip);
            _chipGroup.AddView(chip);
        }

        private void RemoverChip(SelectItemViewModel chipViewModel)
        {
            _chipGroup.RemoveView(_chips[chipViewModel]);
            _chips.Remove(chipViewModel);
        }

        private Chip CriarChip(SelectItemViewModel chipViewModel)
        {
            var chip = _chipGroup.CriarChipComEstiloEntry();
            // The chip id is the item id, which the close action passes to DesselecionarItem and
            // ObterPorId maps back to the item.
            chip.Id = chipViewModel.Id;
            chip.Text = chipViewModel.Texto;
            chip.Clickable = true;
            chip.Checkable = false;
            chip.SetChipBackgroundColorResource(Resource.Color.colorWhiteSmoke);
            chip.Click += ChipOnClick;
            return chip;
        }

        private void ChipOnClick(object sender, EventArgs e)
        {
            var chip = (Chip)sender;
            // The close callback captures this chip and does not remove it from the group
            // directly.
            chip.ShowExpandable(_layoutInflater, () => ChipExpandableOnCloseClicked(chip));
        }

        private void ChipExpandableOnCloseClicked(Chip chip)
        {
            // The chip disappears only if the view model then raises ItemDesselecionado.
            ViewModel.MultiSelectViewModel.DesselecionarItem(chip.Id);
        }

        public void AssinarEventos()
        {
            _sugestoesView.FocusChange += SugestoesViewOnFocusChange;
            ViewModel.MultiSelectViewModel.ItemSelecionado += MultiSelectViewModelOnItemSelecionado;
            ViewModel.MultiSelectViewModel.ItemDesselecionado += MultiSelectViewModelOnItemDesselecionado;
            ViewModel.SugestoesViewModel.ItemSelecionado += SugestoesViewModelOnItemSelecionado;
        }

        public void DesassinarEventos()
        {
            if (_sugestoesView != null)
            {
                _sugestoesView.FocusChange -= SugestoesViewOnFocusChange;
            }
            ViewModel.MultiSelectViewModel.ItemSelecionado -= MultiSelectViewModelOnItemSelecionado;
            ViewModel.MultiSelectViewModel.ItemDesselecionado -= MultiSelectViewModelOnItemDesselecionado;
            ViewModel.SugestoesViewModel.ItemSelecionado -= SugestoesViewModelOnItemSelecionado;
        }

        private void MultiSelectViewModelOnItemSelecionado(object sender, ItemEventArgs e)
        {
            var itemViewModel = ViewModel.MultiSelectViewModel.ObterPorId(e.ItemId);
            AdicionarChip(itemViewModel);
        }

        private void MultiSelectViewModelOnItemDesselecionado(object sender, ItemEventArgs e)
        {
            var itemViewModel = ViewModel.MultiSelectViewModel.ObterPorId(e.ItemId);
            RemoverChip(itemViewModel);
        }

        private void SugestoesViewModelOnItemSelecionado(object sender, ItemEventArgs e)
        {
            _sugestoesView.LimparTexto();
        }

        private void SugestoesViewOnFocusChange(object sender, View.FocusChangeEventArgs e)
        {
            _sugestoesView.LimparTexto();
        }
    }
}
