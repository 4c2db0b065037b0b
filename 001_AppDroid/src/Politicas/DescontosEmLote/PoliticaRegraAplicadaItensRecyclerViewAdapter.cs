/*
 * A recycler adapter that shows a fixed list of affected order items, one row per view model, with
 * each row inflated from the item layout and filled by the view holder.
 */
using System.Collections.Generic;
using System.Linq;
using AndroidX.RecyclerView.Widget;
using Android.Views;
using Core.PoliticasComerciais.DescontosEmLote;

namespace App.Droid.Politicas.DescontosEmLote
{
    public class PoliticaRegraAplicadaItensRecyclerViewAdapter : RecyclerView.Adapter
    {
        private readonly List<RegraAplicadaItemViewModel> _regraAplicadaItens;
        /// <summary>
        /// The list is kept as given and never changed here.
        /// </summary>
        public PoliticaRegraAplicadaItensRecyclerViewAdapter(List<RegraAplicadaItemViewModel> regraAplicadaItens)
            => _regraAplicadaItens = regraAplicadaItens;

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
            => (holder as PoliticaRegraAplicadaItensRecyclerViewHolder).AtribuirViewModel(_regraAplicadaItens.ElementAt(position));

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
            => new PoliticaRegraAplicadaItensRecyclerViewHolder(LayoutInflater.From(parent.Context).Inflate(Resource.Layout.politicas_desconto_em_lote_itens, parent, false));

        public override int ItemCount => _regraAplicadaItens.Count;
    }
}
