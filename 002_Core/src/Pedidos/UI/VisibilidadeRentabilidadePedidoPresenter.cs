/*
 * Holds the order's profitability band, its Portuguese label and whether it is shown; it starts as
 * Indefinida and hidden. MostrarRentabilidade and EsconderRentabilidade both update the band and
 * the label. Only hiding sets a tooltip naming the band, and showing leaves any earlier tooltip in
 * place.
 */
using Core.Pedidos.Rentabilidade;

namespace Core.Pedidos.UI
{
    public class VisibilidadeRentabilidadePedidoPresenter : IVisibilidadeRentabilidadePresenter
    {
        public RentabilidadeEnum Rentabilidade { get; private set; }

        public string NomeDaFaixa { get; private set; }

        public bool Visivel { get; private set; }

        public string Tooltip { get; private set; }

        public VisibilidadeRentabilidadePedidoPresenter()
        {
            DefinirRentabilidade(RentabilidadeEnum.Indefinida);
        }

        public void MostrarRentabilidade(RentabilidadeEnum rentabilidade)
        {
            DefinirRentabilidade(rentabilidade);

            Visivel = true;
        }

        public void EsconderRentabilidade(RentabilidadeEnum rentabilidade)
        {
            DefinirRentabilidade(rentabilidade);

            Visivel = false;

            // Example: hiding a Ruim rating sets the tooltip to "Pedido com rentabilidade ruim".
            Tooltip = $"Pedido com rentabilidade {NomeDaFaixa}";
        }

        private void DefinirRentabilidade(RentabilidadeEnum rentabilidade)
        {
            Rentabilidade = rentabilidade;

            NomeDaFaixa = ObterRentabilidadeFormatada(rentabilidade);
        }

        public static string ObterRentabilidadeFormatada(RentabilidadeEnum? rentabilidade) {
            switch (rentabilidade)
            {
                case RentabilidadeEnum.Otimo:
                    return "ótima";
                case RentabilidadeEnum.Bom:
                    return "boa";
                case RentabilidadeEnum.Regular:
                    return "regular";
                case RentabilidadeEnum.Ruim:
                    return "ruim";
                // Null, and any value other than the four named bands, such as Indefinida, reads
                // as "indefinida".
                default:
                    return "indefinida";
            }
        }
    }
}
