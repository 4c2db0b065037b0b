/*
 * Binds a list of PedidoUi items to the order RecyclerView, with ListAdapter comparing items
 * through PedidoUIDiffCallback. GetItemViewType maps each item's flags to one of five row types,
 * OnCreateViewHolder inflates the matching layout, and OnBindViewHolder fills only ordinary order
 * rows through FormatarView's section methods. One B2B status presenter and use case are shared by
 * all rows, so each bind points the presenter at that row's view before running the use case.
 * Clicks are raised as PedidoClicado, and each bound order row is raised as PedidoExibidoNaPosicao
 * with its position.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Extensions;
using App.Droid.Presenters;
using App.Droid.Utils;
using App.Droid.Utils.Extensions;
using Core.Pedidos;
using Core.Pedidos.UI;
using Exception = System.Exception;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using AndroidX.Core.Content;
using App.Droid.Pedidos.ListagemPedidos.Fragments;
using Java.Lang;
using Sentry;

namespace App.Droid.Pedidos.ListagemPedidosRefactor
{
    public class PedidosAdapter : ListAdapter
    {
        /// <summary>
        /// Row type ids returned by GetItemViewType and matched in OnCreateViewHolder; only their
        /// being distinct matters.
        /// </summary>
        private const int ViewTypeNormal = 1;
        private const int ViewTypeLoading = 2;
        private const int ViewTypeSemRegistros = 3;
        private const int ViewTypeTextoInformativo = 4;
        private const int ViewTypeLegenda = 5;

        private readonly Context _context;
        /// <summary>
        /// Read once when the adapter is built, so text truncation follows the orientation at that
        /// moment.
        /// </summary>
        private readonly bool _isLandscape;
        private readonly Drawable _iconeStatusConcluido;
        private readonly Drawable _iconeStatusOrcamento;

        /// <summary>
        /// Shared by every row. ConfigurarStatusB2B points it at the current row's view before each
        /// run of the use case.
        /// </summary>
        private readonly ExibicaoDoStatusB2BNaListagemDePedidoPresenter
            _exibicaoDoStatusB2BNaListagemDePedidoPresenter;

        private readonly ExibicaoDoStatusB2BUsecase
            _exibicaoDoStatusB2BUsecase;


        /// <summary>
        /// Raised with the order bound to the PedidoViewHolder that was clicked.
        /// </summary>
        public event Action<PedidoUi> PedidoClicado;

        /// <summary>
        /// Raised after an order row is bound, with its adapter position. Special rows never raise
        /// it.
        /// </summary>
        public event Action<int> PedidoExibidoNaPosicao;

        public PedidosAdapter(Context context) : base(new PedidoUIDiffCallback())
        {
            _context = context;
            _isLandscape = context.Resources.Configuration.Orientation == Android.Content.Res.Orientation.Landscape;
            _exibicaoDoStatusB2BNaListagemDePedidoPresenter = new ExibicaoDoStatusB2BNaListagemDePedidoPresenter();
            _exibicaoDoStatusB2BUsecase =
                ExibicaoDoStatusB2BUsecaseFactory.Make(_exibicaoDoStatusB2BNaListagemDePedidoPresenter);

            if (_iconeStatusOrcamento is null)
                _iconeStatusOrcamento = ContextCompat.GetDrawable(_context, Resource.Drawable.ic_draft_status);

            if (_iconeStatusConcluido is null)
                _iconeStatusConcluido = ContextCompat.GetDrawable(_context, Resource.Drawable.ic_success_status);
        }

        /// <summary>
        /// The checks run in order and the first match wins, and a legend counts as the legend type
        /// only at position 0. For example, an item flagged both as a loading placeholder and as
        /// informative text is shown as loading.
        /// </summary>
        public override int GetItemViewType(int position)
        {
            var pedidoUi = GetItem(position).CastStruct<PedidoUi>().Value;

            if (pedidoUi.EhLegenda && position == 0) return ViewTypeLegenda;
            if (pedidoUi.EhPlaceholderDeLoading) return ViewTypeLoading;
            if (pedidoUi.EhTelaSemRegistros) return ViewTypeSemRegistros;
            if (pedidoUi.EhTextoInformativo) return ViewTypeTextoInformativo;
            return ViewTypeNormal;
        }

        public override void OnBindViewHolder(RecyclerView.ViewHolder holder, int position)
        {
            var pedidoNullable = GetItem(position)
                .CastStruct<PedidoUi>();
            // Special rows use PedidoComConteudoGenericoViewHolder, so they must return here,
            // before the cast to PedidoViewHolder below.
            if (pedidoNullable.Value.EhPlaceholderDeLoading) return;
            if (pedidoNullable.Value.EhTelaSemRegistros) return;
            if (pedidoNullable.Value.EhTextoInformativo) return;
            if (pedidoNullable.Value.EhLegenda) return;

            var viewHolder = holder as PedidoViewHolder;
            // Stored before formatting so that a click on this row reports this order.
            viewHolder.Pedido = pedidoNullable.Value;
            FormatarView(viewHolder, pedidoNullable.Value);
            PedidoExibidoNaPosicao?.Invoke(position);
        }

        public override RecyclerView.ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType)
        {
            if (viewType == ViewTypeLoading)
                return new PedidoComConteudoGenericoViewHolder(LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.item_pedido_loading, parent, false));

            if (viewType == ViewTypeSemRegistros)
                return new PedidoComConteudoGenericoViewHolder(LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.item_listagem_pedidos_vazio, parent, false));

            if (viewType == ViewTypeTextoInformativo)
                return new PedidoComConteudoGenericoViewHolder(LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.item_listagem_pedidos_texto_informativo, parent, false));

            if (viewType == ViewTypeLegenda)
                return new PedidoComConteudoGenericoViewHolder(LayoutInflater
                    .From(parent.Context)
                    .Inflate(Resource.Layout.item_legenda_pedidos, parent, false));

            return new PedidoViewHolder(LayoutInflater
                .From(parent.Context)
                .Inflate(Resource.Layout.item_pedido, parent, false), PedidoFoiClicado);
        }

        /// <summary>
        /// Each step writes only its own views. Most of them set both content and visibility on
        /// every bind, because a recycled holder still carries the previous order's content.
        /// </summary>
        private void FormatarView(PedidoViewHolder viewHolder, PedidoUi pedido)
        {
            ConfigurarHeader(pedido, viewHolder);
            DeterminarRentabilidadeDoPedido(pedido, viewHolder);
            ConfigurarTextoCampoEmitidoPor(pedido, viewHolder);
            ConfigurarLayoutValor(pedido, viewHolder);
            ConfigurarFaturamento(pedido, viewHolder);
            ConfigurarPedidoEnviado(pedido, viewHolder);
            ConfigurarStatusB2B(pedido, viewHolder);
            ConfigurarLayoutCliente(pedido, viewHolder);
            ConfigurarLayoutRepresentada(pedido, viewHolder);
            ConfigurarCampoCondicaoPagamento(pedido, viewHolder);
            ConfigurarHistoricoStatusDoPedido(pedido, viewHolder);
            ConfigurarIconeStatusPedido(pedido, viewHolder);
        }

        private void ConfigurarHeader(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            // Only items flagged Header show the header band, which displays the formatted
            // emission date.
            if (!pedido.Header)
            {
                viewHolder.HeaderLayout.Visibility = ViewStates.Gone;
                return;
            }

            viewHolder.HeaderLayout.Visibility = ViewStates.Visible;

            viewHolder.Header.Text = pedido.DataEmissaoFormatada;
        }

        private void DeterminarRentabilidadeDoPedido(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            var rentabilidadeIcon = viewHolder.RentabilidadeIcon;
            rentabilidadeIcon.Visibility = pedido.RentabilidadeVisivel ? ViewStates.Visible : ViewStates.Gone;
            rentabilidadeIcon.SetImageResource((pedido.Rentabilidade.ObterIconeRentabilidade()));
        }

        private void ConfigurarTextoCampoEmitidoPor(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            AdaptarTamanhoTextoParaDiferentesTelas(viewHolder.EmitidoPor, pedido.EmitidoPor);
        }

        private void AdaptarTamanhoTextoParaDiferentesTelas(TextView textview, string conteudo)
        {
            // The text is trimmed, then cut to a limit set by device type and orientation, with
            // "..." appended. On a tablet the limit is 78 in landscape and 38 in portrait; on a
            // phone in landscape it is 29. For example, on a tablet in portrait a 50-character
            // name keeps its first 38 characters, trimmed again, plus "...", while a 38-character
            // name is shown whole.
            conteudo = conteudo.Trim();
            if (_context.Resources.GetBoolean(Resource.Boolean.IS_TABLET))
            {
                if (_isLandscape)
                {
                    textview.Text = conteudo.Length > 78 ? conteudo.Substring(0, 78).Trim() + "..." : conteudo;
                }
                else
                {
                    textview.Text = conteudo.Length > 38 ? conteudo.Substring(0, 38).Trim() + "..." : conteudo;
                }
            }
            else
            {
                if (_isLandscape)
                {
                    textview.Text = conteudo.Length > 29 ? conteudo.Substring(0, 29).Trim() + "..." : conteudo;
                }
                else
                {
                    textview.Text = conteudo.Length > 16 ? conteudo.Substring(0, 15).Trim() + "..." : conteudo;
                }
            }
        }

        private void ConfigurarLayoutValor(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            viewHolder.Moeda.Text = pedido.Moeda;
            viewHolder.Valor.Text = pedido.Valor;
        }

        private void ConfigurarFaturamento(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            viewHolder.StatusFaturamento.Visibility = pedido.IsFaturado ? ViewStates.Visible : ViewStates.Gone;
        }

        private void ConfigurarPedidoEnviado(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            // The order code text comes from PedidoUi.ToString.
            viewHolder.CodigoPedido.Text = pedido.ToString();
            // Online orders get CoolBlue text and the uploaded-cloud icon; offline orders get
            // StarDust text and the plain cloud icon. Both icons are prebuilt in the holder.
            if (pedido.IsOnline)
            {
                viewHolder.CodigoPedido.SetTextColor(Cores.CoolBlue);
                viewHolder.IsOnlineIcon.SetImageDrawable(viewHolder.IconePedidoOnline);
            }
            else
            {
                viewHolder.CodigoPedido.SetTextColor(Cores.StarDust);
                viewHolder.IsOnlineIcon.SetImageDrawable(viewHolder.IconePedidoOffline);
            }
        }

        private void ConfigurarStatusB2B(PedidoUi pedido,
            PedidoViewHolder viewHolder)
        {
            // Order matters: the use case was built with this same presenter, so the presenter is
            // pointed at this row's StatusB2B view before the use case runs.
            _exibicaoDoStatusB2BNaListagemDePedidoPresenter.AlterarViewDeStatus(
                viewHolder.StatusB2B);

            _exibicaoDoStatusB2BUsecase.Executar(pedido);
        }

        private void ConfigurarLayoutCliente(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            viewHolder.ClienteRazaoSocial.Text = pedido.ClienteRazaoSocial;

            // A blank or whitespace-only trade name hides the line instead of leaving an empty
            // gap.
            if (!string.IsNullOrWhiteSpace(pedido.ClienteNomeFantasia))
            {
                viewHolder.ClienteNomeFantasia.Text = pedido.ClienteNomeFantasia;
                viewHolder.ClienteNomeFantasia.Visibility = ViewStates.Visible;
            }
            else
            {
                viewHolder.ClienteNomeFantasia.Visibility = ViewStates.Gone;
            }
        }

        private void ConfigurarLayoutRepresentada(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            viewHolder.RepresentadaLayout.Visibility =
                pedido.DeveExibirRepresentada ? ViewStates.Visible : ViewStates.Gone;
            viewHolder.Representada.Text = pedido.RepresentadaFormatada;
        }

        private void ConfigurarCampoCondicaoPagamento(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            viewHolder.CondicaoPagamento.Text = pedido.CondicaoPagamentoFormatada;
        }

        private void ConfigurarHistoricoStatusDoPedido(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            // The view is hidden first so a recycled row does not keep an earlier order's status
            // text. It is shown only when StatusPedido.id is 2 and a history entry exists.
            viewHolder.NomeHistoricoStatus.Visibility = ViewStates.Gone;

            if (pedido.StatusPedido.id == 2)
            {
                if (pedido.HistoricoStatusPedido != null)
                {
                    viewHolder.NomeHistoricoStatus.Text = pedido.HistoricoStatusPedido.StatusCustomNome;
                    viewHolder.NomeHistoricoStatus.Visibility = ViewStates.Visible;
                }
            }
        }

        private void ConfigurarIconeStatusPedido(PedidoUi pedido, PedidoViewHolder viewHolder)
        {
            // Status "2" gets the success icon and "1" gets the draft icon, both loaded once in
            // the constructor and shared by all rows. Any other value sets no image here.
            if (pedido.Status == "2")
            {
                viewHolder.StatusPedido.SetImageDrawable(_iconeStatusConcluido);
            }
            else if (pedido.Status == "1")
            {
                viewHolder.StatusPedido.SetImageDrawable(_iconeStatusOrcamento);
            }
        }

        /// <summary>
        /// Passed to every PedidoViewHolder at creation. The event is read at click time, so
        /// subscribers added later still receive clicks.
        /// </summary>
        private void PedidoFoiClicado(PedidoUi pedido)
        {
            PedidoClicado?.Invoke(pedido);
        }
    }
}
