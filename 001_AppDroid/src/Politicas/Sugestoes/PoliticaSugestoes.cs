/*
 * Sets up the suggestions list: the constructor gives the RecyclerView a vertical linear layout
 * manager and an item animator, and AtribuirPoliticas installs an adapter for the given policies.
 * Rule card clicks from the adapter are re-raised through this class's own event, so the activity
 * does not have to handle the adapter.
 */
using System.Collections.Generic;

using Android.Content;

using AndroidX.AppCompat.App;
using AndroidX.RecyclerView.Widget;

using Core.PoliticasComerciais;
using App.Droid.Utils;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaSugestoes
    {
        private readonly AppCompatActivity _activity;
        private RecyclerView _recyclerView;
        private IList<PoliticaViewModel> _politicas;

        public PoliticaSugestoes(AppCompatActivity politicaSugestoesActivity, RecyclerView politicasRecyclerView)
        {
            _activity = politicaSugestoesActivity;
            _recyclerView = politicasRecyclerView;
            IniciarInstancias();
        }

        public event System.EventHandler<PoliticaRegraCardNavegarAdianteEventArgs> PoliticaRegraCardNavegarAdiante;

        private void IniciarInstancias()
        {
            // The manager is built from the application context rather than the activity.
            var layoutManager = new LinearLayoutManager(_activity.ApplicationContext);
            _recyclerView.SetLayoutManager(layoutManager);
            _recyclerView.SetItemAnimator(new DefaultItemAnimator());
        }

        public void AtribuirPoliticas(IList<PoliticaViewModel> politicas)
        {
            _politicas = politicas;

            // Each call creates a new adapter that replaces the previous one, so the list shows
            // only the latest policies.
            var adapter = new PoliticaSugestoesRecyclerViewAdapter(_activity, politicas);
            // sender and args are passed through unchanged.
            adapter.PoliticaRegraCardNavegarAdiante += (sender, args) => { PoliticaRegraCardNavegarAdiante?.Invoke(sender, args); };

            _recyclerView.SetAdapter(adapter);
        }
    }
}
