/*
 * Count badge built from a Chip inflated from one of two layouts. It starts at zero and shows the
 * count only while that count is positive.
 */
using Google.Android.Material.Chip;
using Android.Views;
using Android.Content;
using Android.Widget;
using static App.Droid.Utils.UtilsAndroid;

namespace App.Droid.Views
{
    public class BadgeView
    {
        private readonly Chip _chip;

        private BadgeView(Chip chip)
        {
            _chip = chip;
            AtribuirContador(0);
        }

        public static BadgeView Make(Context context)
        {
            return MakeFromResource(context, Resource.Layout.tabs_count_badge);
        }

        public static BadgeView MakeSmall(Context context)
        {
            return MakeFromResource(context, Resource.Layout.tabs_count_badge_small);
        }

        private static BadgeView MakeFromResource(Context context, int resouceId)
        {
            // Inflated without a parent, so layout parameters are assigned only when the badge is
            // attached to a layout.
            var view = LayoutInflater.FromContext(context).Inflate(resouceId, null, false);
            return new BadgeView((Chip)view);
        }

        public void AdicionarBadgeADireitaDeUmLinearLayoutHorizontal(LinearLayout textoComBadge)
        {
            var layoutParams = new LinearLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent)
            {
                Gravity = GravityFlags.Top,
                RightMargin = _chip.Context.ConverterDpParaPixel(4)
            };
            _chip.LayoutParameters = layoutParams;
            textoComBadge.AddView(_chip);
        }

        public void AtribuirContador(int contador)
        {
            _chip.Text = contador.ToString();
            // Invisible rather than Gone keeps the badge's space so nearby text does not shift;
            // e.g. 0 or -1 hides it, while 3 shows "3".
            _chip.Visibility = contador > 0 ? ViewStates.Visible : ViewStates.Invisible;
        }
    }
}
