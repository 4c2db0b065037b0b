/*
 * Binds a free-text row of the client editing list to an ItemCampoTexto and can report edits to
 * the owner. The constructor's AfterTextChanged handler copies the text into the bound item. Once
 * Configurar has run, it also invokes the viewClick callback with the item's IndiceAcaoWatcher.
 * Configurar and AtualizarValidacoesEstado share AtribuirValoresAoCampo, which applies label,
 * input type, text, length limit, visible lines and help text.
 */
using System;
using Android.Runtime;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NovaEdicaoCliente.Models;
using App.Droid.Utils.Componentes.CampoTexto;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class CampoTextoHolder : RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly CampoTexto _ctTexto;
        private ItemCampoTexto _campo;
        private bool _inicializado;

        private CampoTextoHolder(View itemView, Action<IndiceAcaoEdicaoCliente, View> viewClick = null) : base(itemView)
        {
            _ctTexto = itemView.FindViewById<CampoTexto>(Resource.Id.ctCampoTexto);
            _ctTexto.TieCampoTexto.AfterTextChanged += (v, args) => {
                if (_campo is null) return;
        
                _campo.Texto = args.Editable?.ToString() ?? string.Empty;
                
                // The _inicializado guard keeps the callback silent for text changes raised before
                // the first Configurar completes. Items without an IndiceAcaoWatcher never notify.
                if(_ctTexto.TieCampoTexto is not null && _campo.IndiceAcaoWatcher is not null && _inicializado)
                    viewClick?.Invoke(_campo.IndiceAcaoWatcher.Value, (View)v);
            };
        }
        
        public static CampoTextoHolder Criar(ViewGroup parent, Action<IndiceAcaoEdicaoCliente, View> viewClick)
        {
            return new CampoTextoHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderCampoTexto, parent, false), viewClick);
        }

        public void Configurar(BaseItemEdicaoCliente data)
        {
            _campo = (ItemCampoTexto)data;
            _ctTexto.TieCampoTexto.Id = data.Id;

            // Only the empty case is cleared here. Non-empty text is written later by
            // AtribuirValoresAoCampo, so either way the view is overwritten with this item's text.
            if (string.IsNullOrEmpty(_campo.Texto))
                _ctTexto.Text = string.Empty;
            
            AtribuirValoresAoCampo(_campo);
            
            // Set after the first bind and never reset, so every later text change, including
            // those caused by rebinding, can invoke the callback.
            _inicializado = true;
        }

        /// <summary>
        /// Reapplies the field settings from the given item without changing which item receives
        /// typed text.
        /// </summary>
        public void AtualizarValidacoesEstado(BaseItemEdicaoCliente campo)
        {
            AtribuirValoresAoCampo((ItemCampoTexto)campo);
        }

        public void HabilitarEventos()
        {
            _ctTexto?.AddTextChangedListener();
        }

        public void DesabilitarEventos()
        {
            _ctTexto?.RemoveTextChangedListener();
        }

        private void AtribuirValoresAoCampo(ItemCampoTexto campoTexto)
        {
            if (!string.IsNullOrEmpty(campoTexto.Label))
            {
                _ctTexto.AdicionarFloatLabel(campoTexto.Label);
            }

            _ctTexto.ConfigurarInputType(campoTexto.InputType);

            if (!string.IsNullOrEmpty(campoTexto.Texto))
            {
                _ctTexto.Text = campoTexto.Texto;
            }

            _ctTexto.AtribuirMaxLength(campoTexto.QtdCaracteres);
            _ctTexto.AtribuirLinhasVisiveis(campoTexto.QtdLinhas);

            if (!string.IsNullOrEmpty(campoTexto.TextoAjuda))
            {
               _ctTexto.ConfigurarMensagemAjuda(campoTexto.TextoAjuda);
            }
        }
    }
}
