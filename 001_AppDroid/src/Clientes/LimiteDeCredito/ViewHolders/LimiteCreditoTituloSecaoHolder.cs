/*
 * Holder for section titles: Criar inflates item_limite_credito_titulo_secao, and Configurar shows
 * the Texto of any LimiteCreditoItemBase. The adapter uses it as the fallback, so base-type items
 * and any unlisted subclass end up here.
 */
using Android.Views;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.LimiteDeCredito.Models;

namespace App.Droid.Clientes.LimiteDeCredito.ViewHolders
{
    public class LimiteCreditoTituloSecaoHolder : RecyclerView.ViewHolder
    {
        private readonly Android.Widget.TextView _tvTexto;

        public LimiteCreditoTituloSecaoHolder(View itemView) : base(itemView)
        {
            _tvTexto = itemView.FindViewById<Android.Widget.TextView>(Resource.Id.tvTexto);
        }

        public static LimiteCreditoTituloSecaoHolder Criar(ViewGroup parent)
        {
            return new LimiteCreditoTituloSecaoHolder(LayoutInflater.From(parent.Context)?
                .Inflate(Resource.Layout.item_limite_credito_titulo_secao, parent, false));
        }

        public void Configurar(LimiteCreditoItemBase item)
        {
            _tvTexto.Text = item.Texto;
        }
    }
}
