/*
 * A back-to-top footer cell. A tap on its image reports VoltarAoTopo through the callback that the
 * footer adapter passes to Criar.
 */
using System;
using Android.Views;
using AndroidX.AppCompat.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NotasFiscais.Models;
using App.Droid.Utils;

namespace App.Droid.Clientes.NotasFiscais.ViewHolders
{
    public class VoltarTopoViewHolder : RecyclerView.ViewHolder
    {
        private readonly Action<EIndiceAcaoNotaFiscalFooterEnum> _itemClick;

        private VoltarTopoViewHolder(View itemView, Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick) : base(itemView)
        {
            _itemClick = itemClick;

            var imgVoltarAoTopo = itemView.FindViewById<AppCompatImageView>(Resource.Id.iv_nf_footer_voltar_topo);
            // Remove-then-add leaves a single handler on the image; in a new holder the removal is
            // a no-op.
            imgVoltarAoTopo.Click -= IvVoltarTopoOnClick;
            imgVoltarAoTopo.Click += IvVoltarTopoOnClick;
        }
        
        private void IvVoltarTopoOnClick(object sender, EventArgs e)
        {
            // A null callback makes the tap do nothing.
            _itemClick?.Invoke(EIndiceAcaoNotaFiscalFooterEnum.VoltarAoTopo);
        }

        /// <summary>
        /// Inflates cell_nota_fiscal_voltar_topo without attaching it, because RecyclerView
        /// attaches the row itself.
        /// </summary>
        public static VoltarTopoViewHolder Criar(ViewGroup parent, Action<EIndiceAcaoNotaFiscalFooterEnum> itemClick)
        {
            return new VoltarTopoViewHolder(
                LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.cell_nota_fiscal_voltar_topo, parent, false), 
                itemClick);
        }
    }
}
