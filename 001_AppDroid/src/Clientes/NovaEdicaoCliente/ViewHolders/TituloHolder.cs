/*
 * Shows a section title row: the holder inflates HolderTitulo once, and each bind copies the
 * item's Texto into its text view.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;

namespace App.Droid.Clientes.NovaEdicaoCliente.ViewHolders
{
    public class TituloHolder : RecyclerView.ViewHolder, ICriarCampo
    {
        private readonly TextView _tvTexto;
        
        private TituloHolder(View itemView) : base(itemView)
        {
            _tvTexto = ItemView.FindViewById<TextView>(Resource.Id.tvTexto);
        }
        
        public static TituloHolder Criar(ViewGroup parent)
        {
            return new TituloHolder(LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.HolderTitulo, parent, false));
        }

        public void Configurar(BaseItemEdicaoCliente titulo)
        {
            // Reads Texto from the base type, so any BaseItemEdicaoCliente can be bound without a
            // cast.
            _tvTexto.Text = titulo.Texto;
        }
    }
}
