/*
 * Shows a titled group of chips for a tag filter, one chip per tag string. AtribuirViewModel sets
 * the title and then rebuilds the chips, clearing the old ones first so repeated calls do not
 * accumulate.
 */
using System.Collections.Generic;

using Android.App;
using Android.Views;
using Android.Widget;

using AndroidX.ConstraintLayout.Widget;

using Core.PoliticasComerciais;
using App.Droid.Utils;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaRegraCondicaoPagamento
    {
        private readonly ChipGroup _condicaoPagamentoChipGroup;
        private readonly TextView _titulo;
        private readonly Activity _activity;
        private readonly View _root;

        public PoliticaRegraCondicaoPagamento(Activity activity, View root)
        {
            _root = root;
            _activity = activity;

            // ChipGroup manages the chips inside the layout's chips container and needs the
            // activity when it is created.
            _condicaoPagamentoChipGroup = new ChipGroup(activity, root.FindViewById<ConstraintLayout>(Resource.Id.chips));
            _titulo = root.FindViewById<TextView>(Resource.Id.politica_regra_filtro_condicoes_pagamento_titulo);
        }

        /// <summary>
        /// Only Visible counts as visible; Invisible and Gone both give false.
        /// </summary>
        public bool EstaVisivel => _root.Visibility == ViewStates.Visible;

        public void AtribuirViewModel(PoliticaRegraFiltroTagsViewModel filtro)
        {
            AtribuirTitulo(filtro.Titulo);
            AtribuirCondicoesPagamento(filtro.Tags);
        }

        public void AtribuirTitulo(string titulo) => _titulo.Text = titulo;

        public void AtribuirCondicoesPagamento(IEnumerable<string> condicoesPagamento)
        {
            // Clearing first makes the chips match the latest list exactly; an empty list leaves
            // no chips.
            RemoverCondicoesPagamento();

            foreach (var tag in condicoesPagamento)
            {
                // Chips are added in enumeration order, each inflated with the activity's layout
                // inflater.
                _condicaoPagamentoChipGroup.AdicionarChip(tag, _activity.LayoutInflater);
            }
        }

        public void Aparecer() => _root.Visibility = ViewStates.Visible;

        public void Desaparecer() => _root.Visibility = ViewStates.Gone;

        private void RemoverCondicoesPagamento()
        {
            _condicaoPagamentoChipGroup.RemoverTodosOsChips();
        }
    }
}
