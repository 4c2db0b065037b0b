/*
 * Wraps an inflated TextView used as a chip and exposes its text and its view; two factories
 * inflate the standard and the discount chip layouts.
 */
using Android.Widget;
using Android.Views;
using AndroidX.Core.View;

namespace App.Droid.Utils
{
    public class ChipView
    {
        private readonly TextView _chip;

        public ChipView(TextView chip)
        {
            _chip = chip;
        }

        public string Text
        {
            get { return _chip.Text; }
            set { _chip.Text = value; }
        }

        public View Chip => _chip;

        public static ChipView MakeChip(LayoutInflater inflater)
        {
            // Inflated without a parent, so the caller sets the layout params, as
            // ChipGroup.AdicionarChip does.
            var chip = (TextView)inflater.Inflate(Resource.Layout.Chip, null);
            // A generated ID lets ChipGroup's Flow reference the chip; MakeChipDesconto assigns
            // none.
            chip.Id = ViewCompat.GenerateViewId();
            return new ChipView(chip);
        }

        public static ChipView MakeChipDesconto(LayoutInflater inflater)
        {
            var chip = (TextView)inflater.Inflate(Resource.Layout.ChipDesconto, null);
            return new ChipView(chip);
        }
    }
}
