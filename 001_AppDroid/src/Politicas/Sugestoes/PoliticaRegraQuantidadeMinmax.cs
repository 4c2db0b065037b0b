/*
 * Shows an interval filter that has at most one bound, using a single chip and a label that reads
 * "No Mínimo" or "No Máximo". AtribuirViewModel sets the title, picks which bound to show, and
 * sets the suffix; PoliticaRegraCard uses this layout whenever a filter does not have both bounds.
 */
using Android.Views;
using Android.Widget;

using AndroidX.ConstraintLayout.Widget;

using Core.PoliticasComerciais;
using App.Droid.Utils;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaRegraQuantidadeMinmax
    {
        private readonly View _root;
        private readonly ChipView _minmaxChip;
        private readonly TextView _label;
        private readonly TextView _titulo;
        private TextView _sufixo;

        /// <summary>
        /// All views are looked up inside root, which must come from the min/max layout.
        /// </summary>
        public PoliticaRegraQuantidadeMinmax(View root)
        {
            _root = root;
            _titulo = root.FindViewById<TextView>(Resource.Id.politica_regra_filtro_quantidade_titulo);
            _label = root.FindViewById<TextView>(Resource.Id.chip_minmax_label);
            _minmaxChip = new ChipView(root.FindViewById<TextView>(Resource.Id.chip_minmax));
            _sufixo = root.FindViewById<TextView>(Resource.Id.politica_regra_filtro_quantidade_minmax_sufixo);
        }

        public bool EstaVisivel => _root.Visibility == ViewStates.Visible;

        public void AtribuirViewModel(PoliticaRegraFiltroIntervaloViewModel filtro)
        {
            AtribuirTitulo(filtro.Titulo);

            // The minimum wins when both bounds are present; when neither is, the chip and label
            // keep their current text.
            if (filtro.Minimo.HasValue) { AtribuirMinimo(filtro.MinimoFormatado); }
            else if (filtro.Maximo.HasValue) { AtribuirMaximo(filtro.MaximoFormatado); }

            AtribuirSufixo(filtro.Sufixo);
        }

        /// <summary>
        /// Chip text and label change together, so the label always matches the kind of value
        /// shown.
        /// </summary>
        public void AtribuirMinimo(string valor)
        {
            _minmaxChip.Text = valor;
            _label.Text = "No Mínimo";
        }

        /// <summary>
        /// Same single chip as AtribuirMinimo; only the label differs.
        /// </summary>
        public void AtribuirMaximo(string valor)
        {
            _minmaxChip.Text = valor;
            _label.Text = "No Máximo";
        }

        public void AtribuirTitulo(string titulo) => _titulo.Text = titulo;

        private void AtribuirSufixo(string sufixo) => _sufixo.Text = sufixo;

        /// <summary>
        /// Gone rather than Invisible, so a hidden filter takes no space.
        /// </summary>
        public void Aparecer() => _root.Visibility = ViewStates.Visible;

        public void Desaparecer() => _root.Visibility = ViewStates.Gone;
    }
}
