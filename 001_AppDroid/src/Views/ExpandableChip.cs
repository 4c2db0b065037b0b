/*
 * Builds an Entry-styled chip that opens its expandable view through ShowExpandable when clicked.
 * When that view's close action runs, a predicate supplied by the caller decides whether the chip
 * leaves its view group. Make only builds the chip and never adds it to the view group. Dispose
 * detaches the click handler and drops every reference.
 */
using System;
using Android.Views;
using Google.Android.Material.Chip;
using App.Droid.Extensions;

namespace App.Droid.Views
{
    public class ExpandableChip : IDisposable
    {
        private Chip _chip;
        private Func<Chip, bool> _deveRemoverChipAoClicarEmFechar;
        private LayoutInflater _layoutInflater;
        private ViewGroup _viewGroup;

        private ExpandableChip(ViewGroup viewGroup, Chip chip, LayoutInflater layoutInflater, Func<Chip, bool> deveRemoverChipAoClicarEmFechar)
        {
            _viewGroup = viewGroup;
            _chip = chip;
            _layoutInflater = layoutInflater;
            _deveRemoverChipAoClicarEmFechar = deveRemoverChipAoClicarEmFechar;
            chip.Click += ChipOnClick;
        }

        public void Dispose()
        {
            _viewGroup = null;
            _layoutInflater = null;
            _deveRemoverChipAoClicarEmFechar = null;
            // A second Dispose finds the chip null and returns.
            if (_chip == null) return;
            _chip.Click -= ChipOnClick;
            _chip = null;
        }

        public static ExpandableChip Make(ViewGroup viewGroup, string textoDoChip, LayoutInflater layoutInflater, Func<Chip, bool> deveRemoverChipAoClicarEmFechar)
        {
            // The ContextThemeWrapper applies the Entry chip style to a chip created in code
            // rather than inflated.
            var chip = new Chip(new ContextThemeWrapper(viewGroup.Context, Resource.Style.Widget_MaterialComponents_Chip_Entry), null, 0)
            {
                Text = textoDoChip,
                Clickable = true,
                Checkable = false,
            };

            return new ExpandableChip(viewGroup, chip, layoutInflater, deveRemoverChipAoClicarEmFechar);
        }

        void ChipOnClick(object sender, EventArgs e)
        {
            _chip.ShowExpandable(_layoutInflater, () =>
            {
                if (_deveRemoverChipAoClicarEmFechar.Invoke(_chip))
                {
                    _viewGroup.RemoveView(_chip);
                }
            });
        }
    }
}
