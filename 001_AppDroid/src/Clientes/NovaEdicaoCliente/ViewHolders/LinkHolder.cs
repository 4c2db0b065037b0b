/*
 * Renders a tappable link row with an icon and text, and reports taps to the owner. The holder
 * registers itself once as click listener on the inflated view's root. Each bind only swaps the
 * ItemLink, whose IndiceAcao the next tap passes, together with the text view, to itemClick.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class LinkHolder : RecyclerView.ViewHolder, ICriarCampo, View.IOnClickListener
    {
        private readonly ImageView _ivIcone;
        private readonly TextView _tvTexto;
        private readonly Action<IndiceAcaoEdicaoCliente, View> _itemClick;
        private ItemLink _itemLink;

        private LinkHolder(View itemView, Action<IndiceAcaoEdicaoCliente, View> itemClick) : base(itemView)
        {
            _ivIcone = itemView.FindViewById<ImageView>(Resource.Id.ivIcone);
            _tvTexto = itemView.FindViewById<TextView>(Resource.Id.tvTexto);
            _itemClick = itemClick;
            
            itemView.RootView?.SetOnClickListener(this);
        }
        
        public static LinkHolder Criar(ViewGroup parent, Action<IndiceAcaoEdicaoCliente, View> itemClick)
        {
            return new LinkHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderLink, parent, false), itemClick);
        }
        
        public void Configurar(BaseItemEdicaoCliente itemLink)
        {
            _itemLink = (ItemLink)itemLink;
            
            _ivIcone.SetImageResource(_itemLink.Icone);
            _tvTexto.Text = _itemLink.Texto;
        }

        /// <summary>
        /// Passes the text view rather than the tapped row, along with the action index of the item
        /// bound at tap time.
        /// </summary>
        public void OnClick(View v) => _itemClick?.Invoke(_itemLink.IndiceAcao, _tvTexto);
    }
}
