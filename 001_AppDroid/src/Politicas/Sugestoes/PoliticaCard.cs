/*
 * Renders a commercial policy as a card with one fixed rule card and a collapsible list of extra
 * rule cards. The first rule fills the fixed card from the layout. Every other rule gets a card
 * inflated into a container that starts hidden, and the "show more" control toggles that
 * container. Navigation requests from every rule card, fixed or inflated, are relayed through
 * PoliticaRegraCardNavegarAdiante, so a caller subscribes once on this card.
 */
using Android.Widget;
using Android.Views;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Core.PoliticasComerciais;
using System;
using System.Linq;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaCard
    {
        private readonly LinearLayout _root;
        private readonly PoliticaRegraCard _regraEstatica;
        private readonly LinearLayout _regrasDinamicas;
        private readonly AppCompatActivity _activity;
        private readonly TextView _tituloText;
        private readonly PoliticaCardMostrarMais _mostrarMais;

        public event EventHandler<PoliticaRegraCardNavegarAdianteEventArgs> PoliticaRegraCardNavegarAdiante;

        public PoliticaCard(AppCompatActivity activity, LinearLayout root)
        {
            _root = root;
            _activity = activity;
            _regraEstatica = new PoliticaRegraCard(_activity, _root.FindViewById<LinearLayout>(Resource.Id.uiRegraEstatica));
            // The relay passes the inner rule card as the sender, so subscribers can tell which
            // rule asked to navigate.
            _regraEstatica.NavegarAdiante += (sender, args) => PoliticaRegraCardNavegarAdiante?.Invoke(sender, args);
            _regrasDinamicas = _root.FindViewById<LinearLayout>(Resource.Id.uiRegrasDinamicas);
            _tituloText = _root.FindViewById<TextView>(Resource.Id.politicaTituloText);
            _mostrarMais = PoliticaCardMostrarMais.MakeFromPoliticaCard(root);
            // The extra rules start collapsed; only the "show more" click makes them visible.
            _regrasDinamicas.Visibility = ViewStates.Gone;

            _mostrarMais.MostrarMaisClicado += (sender, args) => AtribuirVisibilidadeAsRegrasDinamicas(ViewStates.Visible);
            _mostrarMais.MostrarMenosClicado += (sender, args) => AtribuirVisibilidadeAsRegrasDinamicas(ViewStates.Gone);
        }

        private void AtribuirVisibilidadeAsRegrasDinamicas(ViewStates visibility)
        {
            _regrasDinamicas.Visibility = visibility;
        }

        public void AtribuirViewModel(PoliticaViewModel politica)
        {
            _tituloText.Text = politica.Nome;
            // First() throws InvalidOperationException when the policy has no rules, so at least
            // one rule is required.
            _regraEstatica.AtribuirViewModel(politica, politica.Regras.First());
            AtribuirRegrasDinamicas(politica);
            DefinirVisibilidadeMostrarMais();
        }

        private void AtribuirRegrasDinamicas(PoliticaViewModel politica)
        {
            LimparRegrasDinamicas();
            // Skips the first rule, which is already shown by the fixed card. For example, 3 rules
            // give 1 fixed card and 2 inflated ones.
            bool pular = true;
            foreach (var regra in politica.Regras)
            {
                if (pular)
                {
                    pular = false;
                    continue;
                }

                // Inflates without attaching, then adds the view explicitly and copies the fixed
                // card's layout parameters, so inflated cards match its sizing.
                View regraContainer = _activity.LayoutInflater.Inflate(Resource.Layout.cell_politica_regra, _regrasDinamicas, false);
                _regrasDinamicas.AddView(regraContainer);
                regraContainer.LayoutParameters = _regraEstatica.Root.LayoutParameters;

                var regraCard = new PoliticaRegraCard(_activity, (LinearLayout)regraContainer);
                regraCard.NavegarAdiante += (sender, args) => PoliticaRegraCardNavegarAdiante?.Invoke(sender, args);
                regraCard.AtribuirViewModel(politica, regra);
            }
        }

        private void DefinirVisibilidadeMostrarMais()
        {
            // Counts the inflated cards and adds one for the fixed card. For example, 3 rules give
            // 2 children and a total of 3. The control shows only when at least one extra rule
            // exists.
            var descontosTotal = _regrasDinamicas.ChildCount;
            var regraEstatica = 1;
            _mostrarMais.AtribuirQuantidadeDescontos(descontosTotal + regraEstatica);

            if (descontosTotal > 0)
            {
                _mostrarMais.Aparecer();
            }
            else
            {
                _mostrarMais.Desaparecer();
            }
        }

        private void LimparRegrasDinamicas()
        {
            // Removes the cards from a previous assignment so repeated calls do not accumulate
            // rows.
            _regrasDinamicas.RemoveAllViews();
        }
    }
}
