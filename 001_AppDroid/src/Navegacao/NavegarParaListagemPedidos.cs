/*
 * Shows the order listing screen, and a beta-feature access check picks which of two activities
 * implements it. If the caller already is the chosen activity, it reloads that screen's data in
 * place rather than presenting a new one. Otherwise it presents the chosen activity from the
 * caller.
 */
using Android.Content;
using AndroidX.AppCompat.App;
using Core.Administrativo.RecursosBeta;
using Core.Infraestrutura;
using App.Droid.Pedidos.ListagemPedidos;
using App.Droid.Pedidos.ListagemPedidosRefactor;

namespace App.Droid.Navegacao;

public static class NavegarParaListagemPedidos
{
    public static AcaoAoAbrirATela AcaoAoAbrirATela { get; set; }

    public static void Executar(AppCompatActivity activity, bool recarregarDados = true)
    {
        if (AbrirNovaActivityListagemPedidos(activity, recarregarDados))
            return;

        if (activity is ListagemPedidos2 activityParaRecarregar)
        {
            if (recarregarDados)
                TaskExceptions.TentarExecutar(activityParaRecarregar.RecarregarTela());
            return;
        }

        ListagemPedidos2.Apresentar(activity);
    }

    private static bool AbrirNovaActivityListagemPedidos(AppCompatActivity activity, bool recarregarDados)
    {
        // The method returns true whenever this check passes, so the ListagemPedidos2 path in
        // Executar runs only for users without the beta access.
        if (AcessoRecursoBetaServices.TemAcessoAoRecursoMobileNovaArquiteturaUiAndroidListagemDePedidos())
        {
            if (activity is ListagemPedidosActivity activityParaRecarregar)
            {
                if (recarregarDados)
                    TaskExceptions.TentarExecutar(activityParaRecarregar.RecarregarTela());
                return true;
            }

            ListagemPedidosActivity.Apresentar(activity);
            return true;
        }

        return false;
    }
}
