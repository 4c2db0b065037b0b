/*
 * A view holder that builds one PoliticaCard from the item view's policyCard layout and keeps it.
 * The adapter rebinds that same card to a different view model each time the holder is reused.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using Android.Widget;
using Core.PoliticasComerciais;
using AndroidX.AppCompat.App;
using Core.PoliticasComerciais.DescontosEmLote;

namespace App.Droid.Politicas.Sugestoes
{
    public class PoliticaSugestoesRecyclerViewHolder : RecyclerView.ViewHolder
    {
        private readonly PoliticaCard _politicaCard;
        private readonly AppCompatActivity _activity;

        public PoliticaSugestoesRecyclerViewHolder(View itemView, AppCompatActivity activity) : base(itemView)
        {
            _activity = activity;
            // The card is created once for each holder, so its event wiring lasts across rebinds.
            _politicaCard = new PoliticaCard(_activity, itemView.FindViewById<LinearLayout>(Resource.Id.policyCard));
        }

        public PoliticaCard PoliticaCard => _politicaCard;
    }
}
