/*
 * Fills the discount area of a rule card: a prefix label and a chip whose text and tint come from
 * a DescontoViewModel. The factory finds the discount container under the card, and
 * AtribuirDesconto can be called again to overwrite all three values.
 */
using Android.Views;
using Android.Widget;

using Core.PoliticasComerciais;
using App.Droid.Utils;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaRegraCardDesconto
    {
        private readonly TextView _prefixo;
        private readonly ChipView _descontoChip;

        /// <summary>
        /// Both views are looked up inside the discount container, not the whole card.
        /// </summary>
        private PoliticaRegraCardDesconto(View root)
        {
            _prefixo = root.FindViewById<TextView>(Resource.Id.politica_regra_card_prefixo);
            _descontoChip = new ChipView(root.FindViewById<TextView>(Resource.Id.chip_label));
        }

        public static PoliticaRegraCardDesconto MakeFromAncestor(LinearLayout ancestor)
        {
            return new PoliticaRegraCardDesconto(ancestor.FindViewById<LinearLayout>(Resource.Id.politica_regra_card_desconto));
        }

        public void AtribuirDesconto(DescontoViewModel modelDescontoViewModel)
        {
            _descontoChip.Text = modelDescontoViewModel.DescontoUi;

            // The chip tint depends on EhAcrescimo: color_red when true, color_critical otherwise.
            ViewAtribuirBackgroundTintColor.AtribuirBackgroundTintColor(
                _descontoChip.Chip,
                modelDescontoViewModel.EhAcrescimo
                    ? Resource.Color.color_red
                    : Resource.Color.color_critical
            );

            _prefixo.Text = modelDescontoViewModel.UiPrefixo;
        }
    }
}
