/*
 * Binds a list of policy view models to PoliticaCard views in a RecyclerView. Each card's
 * navigation event is forwarded through the adapter's own event, so one subscriber hears every
 * card. The list is held by reference and ItemCount reads it live; this class makes no notify
 * calls.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Core.PoliticasComerciais;
using AndroidX.AppCompat.App;
using System;
using System.Collections.Generic;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaSugestoesRecyclerViewAdapter : RecyclerView.Adapter
    {
        private readonly IList<PoliticaViewModel> _politicas;
        private readonly AppCompatActivity _activity;

        public PoliticaSugestoesRecyclerViewAdapter(AppCompatActivity activity, IList<PoliticaViewModel> politicas)
        {
            _politicas = politicas;
            _activity = activity;
        }

        public event EventHandler<PoliticaRegraCardNavegarAdianteEventArgs> PoliticaRegraCardNavegarAdiante;

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup viewGroup, int i)
        {
            var viewHolder = new PoliticaSugestoesRecyclerViewHolder(LayoutInflater.From(viewGroup.Context).Inflate(Resource.Layout.LayoutPoliticaCard, viewGroup, false), _activity);
            // Subscribed once, when the holder is created and not on each bind, so a recycled
            // holder does not collect duplicate handlers.
            viewHolder.PoliticaCard.PoliticaRegraCardNavegarAdiante += (sender, args) => PoliticaRegraCardNavegarAdiante?.Invoke(sender, args);
            return viewHolder;
        }
        public override void OnBindViewHolder(RecyclerView.ViewHolder viewHolder, int i)
        {
            // The cast expects every holder to come from OnCreateViewHolder in this adapter.
            OnBindViewHolder((PoliticaSugestoesRecyclerViewHolder)viewHolder, i);
        }
        public void OnBindViewHolder(PoliticaSugestoesRecyclerViewHolder viewHolder, int i)
        {
            // Indexes the list directly, so the position must lie below the list's current Count.
            var politicaViewModel = _politicas[i];
            viewHolder.PoliticaCard.AtribuirViewModel(politicaViewModel);
        }

        public override int ItemCount => _politicas.Count;
    }
}
