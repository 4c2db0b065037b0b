/*
 * Holds a SincronizacaoViewModel inside an AndroidX ViewModel and starts the sync only the first
 * time the view is reported visible.
 */
using AndroidX.Lifecycle;
using Core.Metricas.Interfaces;
using Core.Sincronizacao.UI;

namespace App.Droid.Sincronizacao
{
    public class SincronizacaoAndroidViewModel : ViewModel
    {
        private bool _viewJaFoiApresentada;
        
        public SincronizacaoViewModel ViewModel { get; }

        public SincronizacaoAndroidViewModel(ModoDeVisualizacaoViewModel visualizacao, IMetricas metricas = null)
        {
            ViewModel = new SincronizacaoViewModel(visualizacao, metricas);
        }
        public void NotificarViewVisivel()
        {
            // The fragment calls this from each OnViewCreated. The flag turns every later call on
            // the same instance into a no-op, so a rebuilt view does not start a second sync.
            if (_viewJaFoiApresentada) return;
            
            ViewModel.NotificarIniciarSincronizacaoAsync();
            _viewJaFoiApresentada = true;
        }
    }
}
