/*
 * Holds the row views for the order list adapter. PedidoComConteudoGenericoViewHolder only wraps
 * an inflated layout for rows that have no per-item data. PedidoViewHolder looks up every field
 * view once when it is created, prepares tinted online and offline cloud icons, and passes clicks
 * to a callback together with whichever order the adapter last bound to it.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Presenters;
using App.Droid.Utils;
using Core.Pedidos.UI;
using Android.Graphics.Drawables;

namespace App.Droid.Pedidos.ListagemPedidosRefactor
{
    /// <summary>
    /// Holder for the loading, empty, informative and legend rows. It keeps no view references
    /// because the adapter binds nothing into those rows.
    /// </summary>
    public class PedidoComConteudoGenericoViewHolder : RecyclerView.ViewHolder
    {
        public PedidoComConteudoGenericoViewHolder(View pedidoView) : base(pedidoView)
        {
        }
    }


    public class PedidoViewHolder : RecyclerView.ViewHolder
    {
        /// <summary>
        /// Set by the adapter on each bind. The click handler reads it at click time, so a recycled
        /// holder reports the order it currently shows.
        /// </summary>
        public PedidoUi Pedido { get; set; }
        public LinearLayout HeaderLayout;
        public TextView Header;
        public TextView EmitidoPor;
        public TextView Moeda;
        public TextView Valor;
        public ImageView StatusPedido;
        public ImageView StatusFaturamento;
        public View StatusB2B;
        public TextView CodigoPedido;
        public AppCompatImageView IsOnlineIcon;
        public TextView ClienteRazaoSocial;
        public TextView ClienteNomeFantasia;
        public RelativeLayout RepresentadaLayout;
        public TextView Representada;
        public TextView CondicaoPagamento;
        public TextView NomeHistoricoStatus;
        public ImageView RentabilidadeIcon;
        /// <summary>
        /// Built for each holder by ImageUtils.DrawableMaker with IsOnlineIcon, tinted CoolBlue for
        /// online and StarDust for offline. The adapter switches between them when binding, so no
        /// drawable is built while scrolling.
        /// </summary>
        public Drawable IconePedidoOnline;
        public Drawable IconePedidoOffline;

        public PedidoViewHolder(View pedidoView, Action<PedidoUi> pedidoClicado) : base(pedidoView)
        {
            HeaderLayout = pedidoView.FindViewById<LinearLayout>(Resource.Id.layout_header);
            Header = pedidoView.FindViewById<TextView>(Resource.Id.Header);
            EmitidoPor = pedidoView.FindViewById<TextView>(Resource.Id.EmitidoPor);
            Moeda = pedidoView.FindViewById<TextView>(Resource.Id.Moeda);
            Valor = pedidoView.FindViewById<TextView>(Resource.Id.Valor);
            StatusPedido = pedidoView.FindViewById<ImageView>(Resource.Id.statusPedido);
            StatusFaturamento = pedidoView.FindViewById<ImageView>(Resource.Id.StatusFaturamento);
            StatusB2B = pedidoView.FindViewById<View>(Resource.Id.statusB2B);
            CodigoPedido = pedidoView.FindViewById<TextView>(Resource.Id.NumeroPedido);
            IsOnlineIcon = pedidoView.FindViewById<AppCompatImageView>(Resource.Id.PedidoStatusIcon);
            ClienteRazaoSocial = pedidoView.FindViewById<TextView>(Resource.Id.ClienteRazaoSocial);
            ClienteNomeFantasia = pedidoView.FindViewById<TextView>(Resource.Id.ClienteNomeFantasia);
            RepresentadaLayout = pedidoView.FindViewById<RelativeLayout>(Resource.Id.layout_representada);
            Representada = pedidoView.FindViewById<TextView>(Resource.Id.Representada);
            NomeHistoricoStatus = pedidoView.FindViewById<TextView>(Resource.Id.NomeHistoricoStatusPedido);
            RentabilidadeIcon = pedidoView.FindViewById<ImageView>(Resource.Id.rentabilidadeIcon);
            CondicaoPagamento = pedidoView.FindViewById<TextView>(Resource.Id.textview_condicao_pagamento);

            if (IconePedidoOnline is null)
                IconePedidoOnline =
                    ImageUtils.DrawableMaker(IsOnlineIcon, Resource.Drawable.pedido_cloud_uploaded, Cores.CoolBlue);

            if (IconePedidoOffline is null)
                IconePedidoOffline =
                    ImageUtils.DrawableMaker(IsOnlineIcon, Resource.Drawable.pedido_cloud, Cores.StarDust);

            // The handler is attached once, at creation rather than on each bind, so recycling a
            // holder does not stack click handlers.
            pedidoView.Click += (s, e) => { pedidoClicado(Pedido); };
        }
    }
}
