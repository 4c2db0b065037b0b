/*
 * Presenter that, when told to block an item with poor profitability, shows an alert over the
 * product catalog. The alert has a localized description, a title and an OK button, and its
 * returned task is handed to TaskExceptions.TentarExecutar.
 */
using Core.Infraestrutura.UI;
using Core.Infraestrutura;
using Core.Pedidos.Rentabilidade;
using App.Droid.Produtos;

namespace App.Droid.Presenters
{
    public class BloquearAdicaoDeItemPresenter : IBloquearAdicaoDeItemPresenter
    {
        private readonly CatalogoProdutos _activity;
        private readonly IAlertView _alertView;

        public BloquearAdicaoDeItemPresenter(CatalogoProdutos activity)
        {
            _activity = activity;
            _alertView = AlertViewFactory.Make();
        }

        public void BloqueiaAdicaoDeItemComRentabilidadeRuim()
        {
            // Resources is read with ?., so a missing Resources object passes null texts instead
            // of throwing here.
            TaskExceptions.TentarExecutar(_alertView.ExibirMensagem(_activity.Resources?.GetString(Resource.String.descricao_mensagem_configuracao_impede_adicionar_item_rentabilidade_ruim), _activity.Resources?.GetString(Resource.String.titulo_mensagem_configuracao_impede_adicionar_item_rentabilidade_ruim), "OK"));
        }
    }
}
