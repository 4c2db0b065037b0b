/*
 * Extension methods that connect a SelecionadorDeItensView to an EdicaoPedidoConfigurarSeletores
 * for a given data type, and that pass order updates on to the view's ConsultarOpcoes.
 */
using Android.Content;
using App.Droid.Utils;
using App.Droid.Utils.Componentes.ComponenteDeBusca;
using Core.Pedidos;
using System;
using Xamarin.Essentials;

namespace App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;

public static class SeletorExtensions
{
    public static void AtualizarDadosDaClasseDeConfiguracao(this SelecionadorDeItensView view, Pedido pedido, bool ehParaLimpar = false)
    {
        // Clearing is done on the view itself; the flag is not passed on to AtualizarDados.
        if (ehParaLimpar)
            view.LimparCampo();

        view.ConsultarOpcoes.AtualizarDados(pedido);
    }

    public static void ConfigurarSeletor(this SelecionadorDeItensView view, string classeDeDado, Pedido registro, Action<Intent> launcher, bool visibilidade = true)
    {
        var selecionados = view.GetItensSelecionados();
        var seletorConfigurarPedido = new EdicaoPedidoConfigurarSeletores(registro, selecionados, classeDeDado);
        view.ExibirView(visibilidade);
        view.ConfigurarDescricao(selecionados);
        view.AtribuirListener(seletorConfigurarPedido);
        // Each call adds another handler, so configuring the same view twice makes every click
        // invoke the launcher twice.
        view.OnSelectorClickListener += (_, args) => launcher.Invoke(args);
    }
}
