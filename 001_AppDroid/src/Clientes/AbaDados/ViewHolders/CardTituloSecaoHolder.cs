/*
 * ViewHolder for a section header row. It sets the header text and uses padding to separate
 * sections visually.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Utils;

namespace App.Droid.Clientes.AbaDados.ViewHolders;

public class CardTituloSecaoHolder : RecyclerView.ViewHolder
{
    private readonly TextView _tvTexto;

    private CardTituloSecaoHolder(View itemView) : base(itemView)
    {
        _tvTexto = itemView.FindViewById<TextView>(Resource.Id.tvTextoInformacoes);
    }
    
    public static CardTituloSecaoHolder Criar(ViewGroup parent)
    {
        var itemView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.view_card_titulo_secao, parent, false);
        return new CardTituloSecaoHolder(itemView);
    }
    
    public void Configurar(BaseSecaoDadosCliente titulo)
    {
        // The row at position 0 gets 16dp of top padding and later headers get 32dp, which adds
        // space between sections; the bottom padding is always 16dp.
        var paddingTop = UtilsAndroid
            .ConverterDpParaPixel(ItemView.Context, LayoutPosition == 0 ? 16 : 32);

        var paddingBottom = UtilsAndroid.ConverterDpParaPixel(ItemView.Context, 16);
        
        ItemView.SetPadding(0, paddingTop, 0, paddingBottom);
        
        _tvTexto.Text = titulo.Texto;
    }
}
