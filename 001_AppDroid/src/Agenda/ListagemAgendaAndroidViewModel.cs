/*
 * Keeps the core list view model inside an AndroidX ViewModel and links it to Android-side
 * services. The core receives three navigation services as its navigation targets, and two dialog
 * view models are fed from the core's loading and success message streams.
 */
using System;
using AndroidX.Lifecycle;
using Core.Agenda.UI;
using Core.Infraestrutura.UI;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Navegacao;
using System.Reactive.Linq;

namespace App.Droid.Agenda
{
  public class ListagemAgendaAndroidViewModel : ViewModel
  {
    public ListagemAgendaAndroidViewModel(ListagemAgendaParametros parametros)
    {
      ViewModelCore = new ListagemAgendaViewModel(parametros, NavegarParaDetalhe, NavegarParaEdicaoEvento, NavegarParaEdicaoResultadoAtendimento, null);
      // A null or blank message becomes the default state, which does not show the loading dialog,
      // and any other text shows the dialog with that text.
      ViewModelCore.MensagensDeCarregamento.Select(mensagem => !string.IsNullOrWhiteSpace(mensagem) ? new CarregamentoDialogViewState(ehVisivel: true, mensagem) : default).Subscribe(CarregandoDialogViewModel.Atualizar);
      // Every success message shows a dialog with an "Ok" button.
      ViewModelCore.MensagensDeSucesso.Subscribe(mensagem => SucessoDialogViewModel.Atualizar(new SucessoDialogViewState(ehVisivel: true, mensagem, "Ok")));
    }

    public ListagemAgendaViewModel ViewModelCore { get; }

    public NavegacaoParaActivityService<DetalheAgendaParametros> NavegarParaDetalhe { get; } = new NavegacaoParaActivityService<DetalheAgendaParametros>();

    public NavegacaoParaActivityService<EdicaoEventoParametros> NavegarParaEdicaoEvento { get; } = new NavegacaoParaActivityService<EdicaoEventoParametros>();
    
    public NavegacaoParaActivityService<EdicaoResultadoAtendimentoParametros> NavegarParaEdicaoResultadoAtendimento { get; } = new NavegacaoParaActivityService<EdicaoResultadoAtendimentoParametros>();

    public CarregandoDialogAndroidViewModel CarregandoDialogViewModel { get; } = new CarregandoDialogAndroidViewModel();

    public SucessoDialogViewModel SucessoDialogViewModel { get; } = new SucessoDialogViewModel();

    protected override void OnCleared()
    {
      // Only this one navigation service is disposed when the ViewModel is cleared.
      NavegarParaEdicaoResultadoAtendimento.Dispose();

      base.OnCleared();
    }
  }
}
