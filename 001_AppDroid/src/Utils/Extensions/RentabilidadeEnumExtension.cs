/*
 * Maps a RentabilidadeEnum value, nullable or not, to the drawable id of its arrow icon. Both
 * public overloads share ObterIcone, so the two give the same result.
 */
using Core.Pedidos.Rentabilidade;

namespace App.Droid.Utils.Extensions
{
    public static class RentabilidadeEnumExtension
    {
        public static int ObterIconeRentabilidade(this RentabilidadeEnum rentabilidade)
        {
            return ObterIcone(rentabilidade);
        }

        public static int ObterIconeRentabilidade(this RentabilidadeEnum? rentabilidade)
        {
            return ObterIcone(rentabilidade);
        }

        private static int ObterIcone(RentabilidadeEnum? rentabilidade)
        {
            // The blue arrow is the default: null, and any value not matched below, both return
            // rentabilidade_blue_arrow.
            var icone = Resource.Drawable.rentabilidade_blue_arrow;
            // Example: Regular fails this test, matches the next one and returns
            // rentabilidade_yellow_arrow.
            if (rentabilidade == RentabilidadeEnum.Ruim)
            {
                icone = Resource.Drawable.rentabilidade_red_arrow;
            }
            else if (rentabilidade == RentabilidadeEnum.Regular)
            {
                icone = Resource.Drawable.rentabilidade_yellow_arrow;
            }
            else if (rentabilidade == RentabilidadeEnum.PosNegativa)
            {
                icone = Resource.Drawable.rentabilidade_red_arrow_blue_arrow;
            }
            else if (rentabilidade == RentabilidadeEnum.PosPositiva)
            {
                icone = Resource.Drawable.rentabilidade_red_arrow_blue_blue_arrow;
            }

            return icone;
        }
    }
}
