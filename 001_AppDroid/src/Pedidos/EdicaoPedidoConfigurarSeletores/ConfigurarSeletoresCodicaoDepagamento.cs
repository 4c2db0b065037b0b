/*
 * Supports entering an order's payment condition as free text: one method copies the typed text
 * into the order, and the other switches between the item selector and the free-text view.
 */
using Android.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Componentes.ComponenteDeBusca;
using Core.Pedidos;
using Google.Android.Material.TextField;
using System;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public static class ConfigurarSeletoresCodicaoDepagamento
{
    public static void AtualizarInstanciaDoPedido(this TextInputLayout view, Pedido pedido)
    {
        // Both ids are set to 0, which leaves the trimmed text as the order's only payment data; a
        // null view, EditText or text stores an empty string.
        pedido.CondicaoPagamentoID = 0;
        pedido.CondicaoPagamento = view?.EditText?.Text?.Trim() ?? string.Empty;
        pedido.FormaPagamentoID = 0;
    }

    public static void ExibirTextoLivreQuandoNecessario(this SelecionadorDeItensView view, Android.Views.View textoLivreView, bool exibirCampoLivre)
    {
        view.ExibirView(!exibirCampoLivre);
        textoLivreView.ExibirView(exibirCampoLivre);
    }
}
