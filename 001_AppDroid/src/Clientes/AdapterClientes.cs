/*
 * Binds each Cliente to a list row, showing the fantasy name (or razão social when the fantasy
 * name is blank), the CPF/CNPJ and the city line only when they have text, a titles icon and the
 * blocked-client look. The adapter is also the presenter of MostrarIconeTitulosUsecase.
 * FormatarView stores the current row's icon views in fields and then calls the use case. The use
 * case answers through MostrarIconeTitulosAbertos, MostrarIconeTitulosVencidos or
 * EsconderIconeTitulos, which act on those stored views, so the fields must be assigned before the
 * use case is called.
 */
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using App.Droid.Extensions;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using Core.Clientes;
using Core.Clientes.Titulos;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Reactive.Disposables;
using Android.Content;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using static Core.Clientes.Titulos.MostrarIconeTitulosUsecaseFactory;
using static App.Droid.Utils.Componentes.MessageDialog;
using Color = Android.Graphics.Color;
using Object = Java.Lang.Object;
using View = Android.Views.View;

namespace App.Droid.Clientes
{
    public class AdapterClientes : ListagemAdapter<Cliente>, IMostrarIconeTitulosPresenter
    {
        /// <summary>
        /// The activity supplies the icon tint colors and is the context handed to each row's
        /// titles click listener.
        /// </summary>
        private readonly AppCompatActivity context;
        private readonly bool _impedirSelecaoClienteBloqueado;
        private readonly ClientePresenter _clientePresenter;
        private readonly MostrarIconeTitulosUsecase _mostrarIconeTitulosUsecase;
        /// <summary>
        /// Icon views of the row being formatted, reassigned on every FormatarView call and read by
        /// the presenter callbacks below.
        /// </summary>
        private RelativeLayout _layoutIconeTitulo;
        private AppCompatImageView _ivIconeTitulo;

        public AdapterClientes(AppCompatActivity context, bool impedirSelecaoClienteBloqueado, List<Cliente> items) :
            base(context, items)
        {
            this.context = context;
            _impedirSelecaoClienteBloqueado = impedirSelecaoClienteBloqueado;
            _clientePresenter = new ClientePresenter();
            // The use case gets this adapter as its presenter and the logged company's ID, read
            // from the session once at construction.
            _mostrarIconeTitulosUsecase = Make(this, Sessao.sessao.EmpresaLogada.ID);
        }

        protected override int BuscarLayout() { return Resource.Layout.item_cliente; }

        protected override ListagemAdapterViewHolder CreateViewHolder(View view)
        {
            return new ClienteViewHolder(view);
        }

        protected override void FormatarView(int position, View view, Cliente cliente)
        {
            // Reads the ClienteViewHolder from the view's Tag; the cast fails if the tag holds any
            // other type.
            var holder = (ClienteViewHolder)view.Tag;
            _layoutIconeTitulo = holder.LayoutIconeTitulo;
            _ivIconeTitulo = holder.IconeTitulo;

            // A whitespace-only fantasy name counts as missing, so razão social becomes the title
            // and the second line is hidden rather than showing the same name twice.
            if (!string.IsNullOrWhiteSpace(cliente.NomeFantasia))
            {
                holder.NomeFantasia.Text = cliente.NomeFantasia;
                holder.RazaoSocial.Visibility = ViewStates.Visible;
                holder.RazaoSocial.Text = cliente.RazaoSocial;
            }
            else
            {
                holder.NomeFantasia.Text = cliente.RazaoSocial;
                holder.RazaoSocial.Visibility = ViewStates.Gone;
            }

            ConfigurarTextoCnpjOuCpfDoCliente(holder, cliente);

            // The address block appears only when the city has text; its string is built by
            // ClientePresenter.ObterCidadeEEstado.
            if (string.IsNullOrWhiteSpace(cliente.Cidade))
            {
                holder.LayoutEndereco.Visibility = ViewStates.Gone;
            }
            else
            {
                holder.LayoutEndereco.Visibility = ViewStates.Visible;
                holder.Endereco.Text = _clientePresenter.ObterCidadeEEstado(cliente);
            }

            // A new listener is attached on every bind, so a recycled row opens titles for the
            // client it currently shows, not a previous one.
            holder.LayoutIconeTitulo.SetOnClickListener(new ClickAreaTitulosListener(context, cliente.ID, cliente.StatusTitulosDoCliente));
            // Relies on the icon fields assigned above, since the presenter callbacks this
            // triggers change those views.
            _mostrarIconeTitulosUsecase.ExibirIconeDeAcordoComStatusTitulosAbertosDoCliente(cliente.StatusTitulosDoCliente);

            holder.ConfigurarClienteBloqueado(cliente.Bloqueado, cliente.DescricaoMotivoBloqueio, _impedirSelecaoClienteBloqueado);
        }

        /// <summary>
        /// Hides the CPF/CNPJ line when the presenter returns null or empty; unlike the name and
        /// city checks, whitespace is not treated as empty here.
        /// </summary>
        private void ConfigurarTextoCnpjOuCpfDoCliente(ClienteViewHolder viewHolder, Cliente cliente)
        {
            string cpfCnpj = _clientePresenter.ObterCpfOuCnpj(cliente);
            if (string.IsNullOrEmpty(cpfCnpj))
            {
                viewHolder.CpfCnpj.Visibility = ViewStates.Gone;
            }
            else
            {
                viewHolder.CpfCnpj.Text = cpfCnpj;
                viewHolder.CpfCnpj.Visibility = ViewStates.Visible;
            }
        }
        
        /// <summary>
        /// Presenter callback that tints the stored icon with the open-titles color and makes its
        /// area visible.
        /// </summary>
        public void MostrarIconeTitulosAbertos()
        {
            _ivIconeTitulo.SetColorFilter(context.ObterCor(Resource.Color.titulos_abertos));
            _layoutIconeTitulo.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Same as the open-titles callback, but with the overdue-titles color.
        /// </summary>
        public void MostrarIconeTitulosVencidos()
        {
            _ivIconeTitulo.SetColorFilter(context.ObterCor(Resource.Color.titulos_vencidos));
            _layoutIconeTitulo.Visibility = ViewStates.Visible;
        }

        public void EsconderIconeTitulos()
        {
            _layoutIconeTitulo.Visibility = ViewStates.Gone;
        }
    }

    /// <summary>
    /// Looks up the row's child views once per inflated view, so rebinding a recycled row needs no
    /// further FindViewById calls.
    /// </summary>
    class ClienteViewHolder : ListagemAdapterViewHolder
    {
        public readonly TextView NomeFantasia;
        public readonly TextView RazaoSocial;
        public readonly TextView CpfCnpj;
        public readonly LinearLayout LayoutEndereco;
        public readonly TextView Endereco;
        public readonly RelativeLayout LayoutIconeTitulo;
        public readonly AppCompatImageView IconeTitulo;

        private readonly LinearLayout _containerCliente;
        private readonly ChipBadge _cbClienteBloqueado;
        private readonly LinearLayout _containerMotivoBloqueio;

        public ClienteViewHolder(View view)
        {
            NomeFantasia = view.FindViewById<TextView>(Resource.Id.NomeFantasia);
            RazaoSocial = view.FindViewById<TextView>(Resource.Id.RazaoSocial);
            CpfCnpj = view.FindViewById<TextView>(Resource.Id.CpfCnpj);
            LayoutEndereco = view.FindViewById<LinearLayout>(Resource.Id.layout_endereco);
            Endereco = view.FindViewById<TextView>(Resource.Id.endereco);
            LayoutIconeTitulo = view.FindViewById<RelativeLayout>(Resource.Id.layout_icone_titulo);
            IconeTitulo = view.FindViewById<AppCompatImageView>(Resource.Id.iv_icone_titulo);
            _containerCliente = view.FindViewById<LinearLayout>(Resource.Id.container_cliente);
            _cbClienteBloqueado = view.FindViewById<ChipBadge>(Resource.Id.chipBadge_cliente_bloqueado);
            _containerMotivoBloqueio = view.FindViewById<LinearLayout>(Resource.Id.container_motivo_bloqueio);
        }

        /// <summary>
        /// Every call sets the badge, the reason line and all four text colors, so a recycled row
        /// never keeps a previous client's blocked appearance.
        /// </summary>
        public void ConfigurarClienteBloqueado(bool clienteBloqueado, string motivoBloqueio, bool impedirSelecaoClienteBloqueado)
        {
            _cbClienteBloqueado.ExibirView(clienteBloqueado);

            // The reason line is shown only for a blocked client with a non-empty reason; in every
            // other case it is hidden.
            bool podeExibirMotivoBloqueio = clienteBloqueado && !string.IsNullOrEmpty(motivoBloqueio);
            _containerMotivoBloqueio.ExibirView(podeExibirMotivoBloqueio);
            if (podeExibirMotivoBloqueio) {
                // The reason TextView is looked up inside its container on each call rather than
                // cached in the holder.
                _containerMotivoBloqueio.FindViewById<TextView>(Resource.Id.tv_motivo_bloqueio)
                    .Text = "Motivo: " + motivoBloqueio;
            }

            var context = _containerCliente.Context;
            // Text is grayed only when the client is blocked and blocked selection is prevented; a
            // blocked client in an ordinary listing keeps the dark colors. On two bools, & gives
            // the same result as &&.
            Color corPrimaria = clienteBloqueado & impedirSelecaoClienteBloqueado ? context.ObterCor(Resource.Color.cinza_claro) : context.ObterCor(Resource.Color.escuro_base);
            NomeFantasia.SetTextColor(corPrimaria);
            RazaoSocial.SetTextColor(corPrimaria);

            Color corSecundaria = clienteBloqueado & impedirSelecaoClienteBloqueado ? context.ObterCor(Resource.Color.cinza_neutro) : context.ObterCor(Resource.Color.escuro_suave);
            CpfCnpj.SetTextColor(corSecundaria);
            Endereco.SetTextColor(corSecundaria);
        }
    }
}
