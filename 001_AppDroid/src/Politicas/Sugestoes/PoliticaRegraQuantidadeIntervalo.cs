/*
 * Shows an interval filter that has both bounds as two chips, minimum and maximum, with a title
 * and a suffix label. PoliticaRegraCard uses it when the filter has both values; AtribuirViewModel
 * copies the preformatted strings from the filter into the views, and the public setters allow
 * updating the title or bounds separately.
 */
using Android.Views;
using Android.Widget;

using AndroidX.ConstraintLayout.Widget;

using Core.PoliticasComerciais;
using App.Droid.Utils;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaRegraQuantidadeIntervalo
    {
        private readonly View _root;
        private readonly ChipView _maximoChip;
        private readonly ChipView _minimoChip;
        private readonly TextView _titulo;
        private TextView _sufixo;

        /// <summary>
        /// All views are looked up inside root, which must come from the interval layout.
        /// </summary>
        public PoliticaRegraQuantidadeIntervalo(View root)
        {
            _root = root;
            _titulo = root.FindViewById<TextView>(Resource.Id.politica_regra_filtro_quantidade_titulo);
            _minimoChip = new ChipView(root.FindViewById<TextView>(Resource.Id.chip_minimo));
            _maximoChip = new ChipView(root.FindViewById<TextView>(Resource.Id.chip_maximo));
            _sufixo = root.FindViewById<TextView>(Resource.Id.politica_regra_filtro_quantidade_intervalo_sufixo);
        }

        public bool EstaVisivel => _root.Visibility == ViewStates.Visible;

        /// <summary>
        /// Only the formatted text of each bound is used, so numeric formatting is left to the view
        /// model.
        /// </summary>
        public void AtribuirViewModel(PoliticaRegraFiltroIntervaloViewModel filtro)
        {
            AtribuirTitulo(filtro.Titulo);
            AtribuirMinimo(filtro.MinimoFormatado);
            AtribuirMaximo(filtro.MaximoFormatado);
            AtribuirSufixo(filtro.Sufixo);
        }

        private void AtribuirMaximo(string valor) => _maximoChip.Text = valor;

        private void AtribuirMinimo(string valor) => _minimoChip.Text = valor;

        /// <summary>
        /// Sets both chips in one call with already formatted text.
        /// </summary>
        public void AtribuirIntervalo(string minimo, string maximo)
        {
            AtribuirMinimo(minimo);
            AtribuirMaximo(maximo);
        }

        public void AtribuirTitulo(string titulo) => _titulo.Text = titulo;

        private void AtribuirSufixo(string sufixo) => _sufixo.Text = sufixo;

        /// <summary>
        /// Aparecer and Desaparecer toggle between Visible and Gone, so a hidden interval takes no
        /// space.
        /// </summary>
        public void Aparecer() => _root.Visibility = ViewStates.Visible;

        public void Desaparecer() => _root.Visibility = ViewStates.Gone;
    }
}
