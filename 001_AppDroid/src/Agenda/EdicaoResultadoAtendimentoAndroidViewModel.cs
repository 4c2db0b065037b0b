/*
 * Holds the core view model for editing an appointment outcome and moves its state in and out of
 * an Android Bundle through a SerializationInfo. On save, the core writes into it and it is then
 * copied to the bundle. On restore, it is filled from the bundle using only the keys
 * ChavesDeRestauracao returns, and the core reads it back.
 */
using Android.OS;
using AndroidX.Lifecycle;
using App.Droid.Utils;
using Core.Agenda.UI;
using Core.Infraestrutura;

namespace App.Droid.Agenda
{
    public sealed class EdicaoResultadoAtendimentoAndroidViewModel : ViewModel
    {
        public EdicaoResultadoAtendimentoAndroidViewModel(EdicaoResultadoAtendimentoParametros parametros)
        {
            ViewModelCore = new EdicaoResultadoAtendimentoViewModel(parametros);
        }
        
        public EdicaoResultadoAtendimentoViewModel ViewModelCore { get; }
            
        public void OnSaveInstanceState(Bundle outState)
        {
            var serializationInfo = SerializationInfoExtensions.Make();
            ViewModelCore.Preservar(serializationInfo);
            outState.PreservarSerializationInfo(serializationInfo);
        }

        public void OnRestoreInstanceState(Bundle? savedInstanceState)
        {
            var serializationInfo = SerializationInfoExtensions.Make();
            savedInstanceState.RestaurarSerializationInfo(serializationInfo, ViewModelCore.ChavesDeRestauracao());
            ViewModelCore.Restaurar(serializationInfo);
        }
    }
}
