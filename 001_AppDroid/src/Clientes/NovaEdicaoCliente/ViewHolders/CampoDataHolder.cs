/*
 * Binds a date-entry row of the client editing list to an ItemCampoTexto. Typed text flows back
 * into the bound item through the AfterTextChanged handler hooked once in the constructor.
 * Configurar pushes the item's label and text into the CampoData view, and HabilitarEventos and
 * DesabilitarEventos toggle the view's own text listener.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Componentes.CampoTexto;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class CampoDataHolder : RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly CampoData _cdData;
        private ItemCampoTexto _campo;

        private CampoDataHolder(View itemView) : base(itemView) 
        {
            _cdData = itemView.FindViewById<CampoData>(Resource.Id.cdCampoData);
            _cdData.TieCampoTexto.AfterTextChanged += (_, args) =>
            {
                // Text events fired before the first Configurar have no item to write to, so they
                // are dropped.
                if (_campo is null) return;
        
                _campo.Texto = args.Editable?.ToString() ?? string.Empty;
            };
        }

        public static CampoDataHolder Criar(ViewGroup parent)
        {
            return new CampoDataHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderCampoData, parent, false));
        }

        public void Configurar(BaseItemEdicaoCliente data)
        {
            // Rebinding on recycle swaps _campo, so the constructor's handler writes to whichever
            // item is bound now. The cast throws if the item is not an ItemCampoTexto.
            _campo = (ItemCampoTexto)data;
            
            _cdData.AdicionarFloatLabel(_campo.Label);
            
            // An empty Texto clears the view's current text.
            if (!string.IsNullOrEmpty(_campo.Texto))
            {
                _cdData.Text = _campo.Texto;
            }
            else
            {
                _cdData.Text = string.Empty;
            }
        }

        public void HabilitarEventos()
        {
            _cdData.AddTextChangedListener();
        }

        public void DesabilitarEventos()
        {
            _cdData.RemoveTextChangedListener();
        }
    }
}
