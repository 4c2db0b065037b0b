/*
 * Keeps the blocked-client dialog's visibility in a lifecycle ViewModel's LiveData, so the state
 * outlives activity recreation.
 */
using System;
using AndroidX.Lifecycle;
using Object = Java.Lang.Object;

namespace App.Droid.Clientes
{
    public class ListagemClienteViewModelAndroid: ViewModel
    {
        private MutableLiveData _dialogEstaVisivel = new MutableLiveData(false);

        public LiveData DialogEstaVisivel => _dialogEstaVisivel;

        public void ExibirDialog(bool exibir)
        {
            // Posts only when the requested state differs from the current one; PostValue applies
            // asynchronously, so Value can lag right after the call.
            if (Convert.ToBoolean(DialogEstaVisivel.Value) != exibir) {
                _dialogEstaVisivel.PostValue(exibir);
            }
        }
    }
}
