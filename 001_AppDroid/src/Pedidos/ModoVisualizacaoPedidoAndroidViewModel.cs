/*
 * Keeps a loading-dialog ViewModel in step with the loading events of the core
 * ModoVisualizacaoPedidoViewModel. The current state is applied once in the constructor, and each
 * later event is forwarded. The handler is removed in OnCleared, so it no longer runs after the
 * ViewModel is cleared.
 */
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using Core.Infraestrutura.UI;
using Core.Pedidos;

namespace App.Droid.Pedidos
{
    public class ModoVisualizacaoPedidoAndroidViewModel : ViewModel
    {
        public ModoVisualizacaoPedidoViewModel ViewModel { get; } = new ModoVisualizacaoPedidoViewModel();

        public CarregandoDialogAndroidViewModel CarregandoDialogViewModel { get; } = CarregandoDialogAndroidViewModel.Make();

        public ModoVisualizacaoPedidoAndroidViewModel()
        {
            CarregandoDialogViewModel.Atualizar(ViewModel.Carregamento);
            ViewModel.Carregar += AoCarregar;
        }

        void AoCarregar(CarregamentoDialogViewState viewState)
        {
            CarregandoDialogViewModel.Atualizar(viewState);
        }

        protected override void OnCleared()
        {
            base.OnCleared();
            ViewModel.Carregar -= AoCarregar;
        }
    }
}
