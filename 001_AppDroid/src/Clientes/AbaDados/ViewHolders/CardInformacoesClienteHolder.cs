/*
 * ViewHolder that shows one client information row inside a RecyclerView. Criar inflates the card
 * layout and runs the private constructor, which looks up its views once. Configurar then fills
 * the icon, label and text. It shows the description view only when a description exists and hides
 * it otherwise, so a recycled card does not keep an older value.
 */
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Utils;
using ViewExtension = App.Droid.Utils.ViewExtension;

namespace App.Droid.Clientes.AbaDados.ViewHolders;

public class CardInformacoesClienteHolder : RecyclerView.ViewHolder
{
    private readonly ImageView _ivIcone;
    private readonly TextView _tvLabel;
    private readonly TextView _tvTexto;
    private readonly TextView _tvDescricao;

    private CardInformacoesClienteHolder(View itemView) : base(itemView)
    {
        _ivIcone = itemView.FindViewById<ImageView>(Resource.Id.ivIcone);
        _tvLabel = itemView.FindViewById<TextView>(Resource.Id.tvLabelInformacoes);
        _tvTexto = itemView.FindViewById<TextView>(Resource.Id.tvTextoInformacoes);
        _tvDescricao = itemView.FindViewById<TextView>(Resource.Id.tvDescricaoInformacoes);
    }

    public static CardInformacoesClienteHolder Criar(ViewGroup parent)
    {
        // attachToRoot is false because RecyclerView attaches the item view itself.
        var itemView = LayoutInflater.From(parent.Context)
            ?.Inflate(Resource.Layout.view_card_informacoes_cliente, parent, false);

        return new CardInformacoesClienteHolder(itemView);
    }

    public void Configurar(SecaoInformacoesCliente informacoes)
    {
        _ivIcone.SetImageResource(informacoes.Icone);
        _tvLabel.Text = informacoes.Label;
        _tvTexto.Text = informacoes.Texto;

        // Only null hides the description; an empty string still shows an empty view, unlike
        // CardSituacaoHolder, which also hides empty text.
        var existeDescricao = informacoes.Descricao != null;

        _tvDescricao.ExibirView(existeDescricao);

        if (existeDescricao)
            _tvDescricao.Text = informacoes.Descricao;
    }
}
