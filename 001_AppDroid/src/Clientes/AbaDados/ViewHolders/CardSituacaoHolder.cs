/*
 * ViewHolder for one situation row, with a click action. Configurar stores the row, applies the
 * icon tinted with the text color, sets the icon background tint and the text colors, and hides
 * the description when it is empty. It shows the click arrow only for clickable rows. A click on
 * the card forwards the stored row's action index to the itemClick callback.
 */
using System;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Extensions;
using App.Droid.Utils;
using ViewExtension = App.Droid.Utils.ViewExtension;

namespace App.Droid.Clientes.AbaDados.ViewHolders;

public class CardSituacaoHolder : RecyclerView.ViewHolder, View.IOnClickListener
{
    private readonly ImageView _ivIcone;
    private readonly TextView _tvTexto;
    private readonly TextView _tvDescricao;
    private readonly ImageView _ivIconeClique;
    private SecaoSituacao _situacao;
    private readonly Action<IndiceAcaoAbaDados> _itemClick;

    private CardSituacaoHolder(View itemView, Action<IndiceAcaoAbaDados> itemClick) : base(itemView)
    {
        _ivIcone = itemView.FindViewById<ImageView>(Resource.Id.ivIcone);
        _tvTexto = itemView.FindViewById<TextView>(Resource.Id.tvTextoInformacoes);
        _tvDescricao = itemView.FindViewById<TextView>(Resource.Id.tvDescricaoInformacoes);
        _ivIconeClique = itemView.FindViewById<ImageView>(Resource.Id.ivIconeClique);
        _itemClick = itemClick;

        // The listener sits on the root view, so a tap anywhere on the card reaches OnClick.
        itemView.RootView?.SetOnClickListener(this);
    }

    public static CardSituacaoHolder Criar(ViewGroup parent, Action<IndiceAcaoAbaDados> itemClick)
    {
        var itemView = LayoutInflater.From(parent.Context)?.Inflate(Resource.Layout.view_card_situacao, parent, false);
        return new CardSituacaoHolder(itemView, itemClick);
    }

    public void Configurar(SecaoSituacao situacao)
    {
        _situacao = situacao;
        _ivIcone.SetImageResource(situacao.Icone);
        // The icon is tinted with the row's text color, so icon and text always match.
        _ivIcone.SetColorFilter(ContextObterCor.ObterCor(_ivIcone.Context, situacao.CorTexto));

        _ivIcone.AtribuirBackgroundTintColor(situacao.CorIconeBackground);

        _tvTexto.Text = situacao.Texto;

        var existeDescricao = !string.IsNullOrEmpty(situacao.Descricao);

        _tvDescricao.ExibirView(existeDescricao);

        if (existeDescricao)
            _tvDescricao.Text = situacao.Descricao;

        var corTexto = ContextObterCor.ObterCor(_tvTexto.Context, situacao.CorTexto);
        _tvTexto.SetTextColor(corTexto);

        // The arrow follows Clicavel, so a blocked-client row shows no arrow even though it has an
        // action.
        _ivIconeClique.ExibirView(situacao.Clicavel);
    }

    /// <summary>
    /// Only HasValue is checked here, so a blocked-client row still sends its ClienteBloqueado
    /// index to the callback when tapped.
    /// </summary>
    public void OnClick(View v)
    {
        if (_situacao.IndiceAcao.HasValue)
            _itemClick?.Invoke(_situacao.IndiceAcao.Value);
    }
}
