/*
 * Binds a text row with an optional icon to an ItemCampoTexto in the client editing list. The
 * constructor hooks one AfterTextChanged handler that copies typed text into whichever item is
 * bound. Configurar copies the item's id, label, input type, text and icon into the CampoIcone
 * view.
 */
using Android.Content;
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Componentes.CampoTexto;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class CampoIconeHolder : RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly Context _ctx;
        private readonly CampoIcone _ciIcone;
        private ItemCampoTexto _campo;

        private CampoIconeHolder(View itemView) : base(itemView)
        {
            _ctx = itemView.Context;
            _ciIcone = itemView.FindViewById<CampoIcone>(Resource.Id.ciCampoIcone);
            _ciIcone.TieCampoTexto.AfterTextChanged += (_, args) =>
            {
                // Events raised before Configurar binds an item are ignored.
                if (_campo is null) return;
        
                _campo.Texto = args.Editable?.ToString() ?? string.Empty;
            };
        }
        
        public static CampoIconeHolder Criar(ViewGroup parent)
        {
            return new CampoIconeHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderCampoIcone, parent, false));
        }

        public void Configurar(BaseItemEdicaoCliente data)
        {
            _campo = (ItemCampoTexto)data;
            
            // The inner text field takes the item's id, so each row's input carries the id of the
            // item bound to it.
            _ciIcone.TieCampoTexto.Id = _campo.Id;

            _ciIcone.AdicionarFloatLabel(_campo.Label);
            _ciIcone.ConfigurarInputType(_campo.InputType);

            // Empty text clears the view, so a recycled row does not show the previous item's text.
            if (!string.IsNullOrEmpty(_campo.Texto))
            {
                _ciIcone.Text = _campo.Texto;
            }
            else
            {
                _ciIcone.Text = string.Empty;
            }

            // Icone holds a drawable resource id, which is resolved through the holder's context
            // only when a value is present.
            if (_campo.Icone is not null)
            {
                _ciIcone.ConfigurarIcone(_ctx.GetDrawable(_campo.Icone!.Value));
            }
        }
        
        public void HabilitarEventos()
        {
            _ciIcone.AddTextChangedListener();
        }

        public void DesabilitarEventos()
        {
            _ciIcone.RemoveTextChangedListener();
        }
    }
}
