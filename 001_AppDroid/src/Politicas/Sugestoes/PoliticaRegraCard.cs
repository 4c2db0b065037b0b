/*
 * Binds one policy rule view model to a card view and handles its two interactions.
 * AtribuirViewModel clears and rebuilds the filter list, shows the action button only when a
 * suggested quantity exists, fills the discount chip, and re-hooks the card click that raises
 * NavegarAdiante with the current policy and rule. The action button keeps the suggested quantity
 * as a string in its Tag; a click parses it back to decimal and, when the host is
 * PoliticaSugestoesActivity, returns it as the activity result. Filters are separated by visible
 * dividers, while parts of a composite filter are separated by invisible spacers.
 */
using System;
using System.Linq;

using Android.Views;
using Android.Widget;

using AndroidX.AppCompat.App;
using AndroidX.ConstraintLayout.Widget;

using Core.PoliticasComerciais;
using App.Droid.Utils;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaRegraCard
    {
        private readonly LinearLayout _root;
        private readonly PoliticaRegraCardDesconto _desconto;
        private readonly Button _botaoDeAcao;
        private readonly AppCompatActivity _activity;
        private readonly View _navegarAdiante;
        private readonly LinearLayout _filtros;
        /// <summary>
        /// Remembers the lambda attached to the root click so a later AtribuirViewModel can detach
        /// it; without it each rebind would add another handler and one click would raise
        /// NavegarAdiante several times, some with old models.
        /// </summary>
        private System.EventHandler _rootClickHandler;

        public PoliticaRegraCard(AppCompatActivity activity, LinearLayout politicaRegraCard)
        {
            _root = politicaRegraCard;
            _activity = activity;

            _desconto = PoliticaRegraCardDesconto.MakeFromAncestor(_root);
            _botaoDeAcao = _root.FindViewById<Button>(Resource.Id.politica_regra_card_botao_adicionar);
            _botaoDeAcao.Click += BotaoDeAcaoClick;

            _navegarAdiante = _root.FindViewById(Resource.Id.politica_regra_card_navegar_adiante);
            _filtros = _root.FindViewById<LinearLayout>(Resource.Id.politica_regra_card_filtros);
        }

        public event System.EventHandler<PoliticaRegraCardNavegarAdianteEventArgs> NavegarAdiante;

        private void BotaoDeAcaoClick(object sender, System.EventArgs e)
        {
            // Tag is written only by AtribuirBotaoDeAcao, and the button is visible only when that
            // happens, e.g. Tag "12" becomes 12m.
            var quantidadeSugerivel = System.Convert.ToDecimal(_botaoDeAcao.Tag.ToString());

            // With any other host activity the click has no effect.
            if (_activity is PoliticaSugestoesActivity activity)
            {
                PoliticaSugestoesActivity.RetornarResultadoDaActivity(activity, quantidadeSugerivel);
            }
        }

        public LinearLayout Root => _root;

        public void ApresentarBotaoNavegarAdiante() => _navegarAdiante.Visibility = ViewStates.Visible;

        public void EsconderBotaoNavegarAdiante() => _navegarAdiante.Visibility = ViewStates.Gone;

        /// <summary>
        /// The filter container is emptied first so calling this again on the same card replaces
        /// filters instead of appending to them.
        /// </summary>
        public void AtribuirViewModel(PoliticaViewModel politica, PoliticaRegraViewModel model)
        {
            _filtros.RemoveAllViews();
            CriarFiltros(model);
            AtribuirVisibilidadeBotaoDeAcao(model);
            AtribuirDesconto(model);
            AtribuirBotaoDeAcao(model);
            // The click handler is attached before the visibility step, so
            // RemoverRippleEffectDoCard can still turn Clickable off afterwards; each rebind
            // re-attaches the handler first.
            AtribuirEventoNavegarAdiante(politica, model);
            AtribuirVisibilidadeBotaoNavegarAdiante(model);
        }

        private void CriarFiltros(PoliticaRegraViewModel model)
        {
            // Before each filter a divider is added once the container already holds a view, so
            // nothing precedes the first child.
            var filtros = model.ObterFiltros();
            foreach (var filtro in filtros)
            {
                CriarDivisorSeNecessario();
                // Tag and composite filters with no entries add no view; other filter types are
                // ignored.
                if (filtro is PoliticaRegraFiltroIntervaloViewModel intervalo) { CriarFiltroDeIntervalo(intervalo); }
                else if (filtro is PoliticaRegraFiltroTagsViewModel tags && tags.Tags.Any()) { CriarFiltroDeTags(tags); }
                else if (filtro is PoliticaRegraFiltroComposto filtroComposto && filtroComposto.Filtros.Any()) { CriarFiltroComposto(filtroComposto); }
            }
        }

        /// <summary>
        /// Children of a composite are separated by invisible spacers instead of visible dividers;
        /// only interval and non-empty tag children produce views.
        /// </summary>
        private void CriarFiltroComposto(PoliticaRegraFiltroComposto filtroComposto)
        {
            var filtros = filtroComposto.Filtros;
            foreach (var filtro in filtros)
            {
                CriarEspacamentoSeNecessario();
                if (filtro is PoliticaRegraFiltroIntervaloViewModel intervalo) { CriarFiltroDeIntervalo(intervalo); }
                else if (filtro is PoliticaRegraFiltroTagsViewModel tags && tags.Tags.Any()) { CriarFiltroDeTags(tags); }
            }
        }

        private void CriarFiltroDeIntervalo(PoliticaRegraFiltroIntervaloViewModel filtro)
        {
            View view = null;

            // Both bounds select the two-chip interval layout; one bound or none falls to the
            // single-chip min/max layout.
            if (filtro.Minimo.HasValue && filtro.Maximo.HasValue)
            {
                // attachToRoot is false so _filtros supplies layout parameters, while the view is
                // added explicitly after it is bound.
                view = _activity.LayoutInflater.Inflate(Resource.Layout.card_politica_regra_quantidade_intervalo, _filtros, false);
                new PoliticaRegraQuantidadeIntervalo(view).AtribuirViewModel(filtro);
            }
            else
            {
                view = _activity.LayoutInflater.Inflate(Resource.Layout.card_politica_regra_quantidade_minmax, _filtros, false);
                new PoliticaRegraQuantidadeMinmax(view).AtribuirViewModel(filtro);
            }

            _filtros.AddView(view);
        }

        private void CriarFiltroDeTags(PoliticaRegraFiltroTagsViewModel filtro)
        {
            var view = _activity.LayoutInflater.Inflate(Resource.Layout.card_politica_regra_condicoes_pagamento, _filtros, false);
            new PoliticaRegraCondicaoPagamento(_activity, view).AtribuirViewModel(filtro);
            _filtros.AddView(view);
        }

        private void CriarDivisorSeNecessario()
        {
            // An empty container means this is the first filter, which needs no separator.
            if (_filtros.ChildCount == 0)
            {
                return;
            }

            var dividerView = _activity.LayoutInflater.Inflate(Resource.Layout.card_politica_regra_divider, _filtros, false);
            _filtros.AddView(dividerView);
        }

        private void CriarEspacamentoSeNecessario()
        {
            if (_filtros.ChildCount == 0)
            {
                return;
            }

            var dividerView = _activity.LayoutInflater.Inflate(Resource.Layout.card_politica_regra_divider, _filtros, false);
            // The divider layout is reused as a spacer; Invisible keeps its height but hides the
            // line.
            dividerView.Visibility = ViewStates.Invisible;
            _filtros.AddView(dividerView);
        }

        private void AtribuirEventoNavegarAdiante(PoliticaViewModel politica, PoliticaRegraViewModel regra)
        {
            // Removes the handler from the previous bind, if any, before attaching the new one.
            if (_rootClickHandler != null)
            {
                _root.Click -= _rootClickHandler;
            }
            // The lambda captures this bind's politica and regra, so a click reports the models
            // currently shown.
            _rootClickHandler = (_, _) => NavegarAdiante?.Invoke(this, new PoliticaRegraCardNavegarAdianteEventArgs(politica, regra));
            _root.Click += _rootClickHandler;
        }

        private void AtribuirVisibilidadeBotaoNavegarAdiante(PoliticaRegraViewModel regra)
        {
            if (regra.ApresentarBotaoNavegarAdiante)
            {
                ApresentarBotaoNavegarAdiante();
            }
            else
            {
                // The card stops being clickable, which drops its touch feedback, and the forward
                // arrow is hidden.
                RemoverRippleEffectDoCard();
                EsconderBotaoNavegarAdiante();
            }
        }

        private void RemoverRippleEffectDoCard()
        {
            _root.Clickable = false;
        }

        private void AtribuirDesconto(PoliticaRegraViewModel model)
        {
            _desconto.AtribuirDesconto(model.DescontoViewModel);
        }

        private void AtribuirBotaoDeAcao(PoliticaRegraViewModel model)
        {
            // When there is no quantity the old Text and Tag stay, but
            // AtribuirVisibilidadeBotaoDeAcao has already hidden the button.
            if (model.QuantidadeSugerivel.HasValue)
            {
                _botaoDeAcao.Text = model.QuantidadeSugerivelFormatado;
                _botaoDeAcao.Tag = model.QuantidadeSugerivel.ToString();
            }
        }

        private void AtribuirVisibilidadeBotaoDeAcao(PoliticaRegraViewModel model)
        {
            // Reset to Gone first so a rebind without a quantity hides a button shown by an
            // earlier bind.
            _botaoDeAcao.Visibility = ViewStates.Gone;
            if (model.QuantidadeSugerivel.HasValue)
            {
                _botaoDeAcao.Visibility = ViewStates.Visible;
            }
        }
    }
}
