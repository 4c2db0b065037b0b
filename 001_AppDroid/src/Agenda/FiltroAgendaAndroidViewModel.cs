/*
 * Android ViewModel that wraps the platform-independent FiltroAgendaViewModel so it outlives
 * fragment recreation. It supplies the core model with two navigation services and an alert
 * factory. It also moves the core model's state into and out of an Android Bundle.
 */
using App.Droid.Utils;
using App.Droid.Utils.UI.Navegacao;
using AndroidX.Lifecycle;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;

namespace App.Droid.Agenda
{
    public sealed class FiltroAgendaAndroidViewModel : ViewModel
    {
        /// <summary>
        /// The core view model asks for navigation through these services, and the hosting fragment
        /// registers the handlers that carry it out.
        /// </summary>
        public NavegacaoParaActivityService<System.Reactive.Unit> NavegacaoSelecaoDeClientes { get; } =
            new NavegacaoParaActivityService<System.Reactive.Unit>();

        public NavegacaoParaActivityService<FiltroDaAgenda> NavegacaoAplicarFiltro { get; } =
            new NavegacaoParaActivityService<FiltroDaAgenda>();

        public FiltroAgendaAndroidViewModel(FiltroDaAgenda parametros)
        {
            ViewModelCore = new FiltroAgendaViewModel(
                parametros,
                NavegacaoSelecaoDeClientes,
                NavegacaoAplicarFiltro,
                AlertViewFactory.Make());
        }

        public FiltroAgendaViewModel ViewModelCore { get; }

        public void OnSaveInstanceState(Android.OS.Bundle outState)
        {
            // The core model writes into a fresh SerializationInfo, which is then copied into the
            // Bundle.
            var info = SerializationInfoExtensions.Make();
            ViewModelCore.Preservar(info);
            outState.PreservarSerializationInfo(info);
        }

        public void OnRestoreInstanceState(Android.OS.Bundle savedInstanceState)
        {
            // Only the keys listed by ChavesDeRestauracao are read back from the Bundle before the
            // core model rebuilds its state.
            var info = SerializationInfoExtensions.Make();
            savedInstanceState.RestaurarSerializationInfo(
                info,
                ViewModelCore.ChavesDeRestauracao);
            ViewModelCore.Restaurar(info);
        }
    }
}
