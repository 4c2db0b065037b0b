/*
 * Runs the migrations on the calling thread, then posts false so observers of the flag, which
 * starts as true, learn that they have finished.
 */
using AndroidX.Lifecycle;
using Core.Infraestrutura.Inicializacao;

namespace App.Droid
{
    public class InicializacaoViewModel : ViewModel
    {
        private readonly MutableLiveData _estaExecutandoMigracoes = new MutableLiveData(true);

        public LiveData EstaExecutandoMigracoes => _estaExecutandoMigracoes;

        public void ExecutarMigracao()
        {
            InicializacaoService.ExecutarMigracoes();
            _estaExecutandoMigracoes.PostValue(false);
        }
    }
}
