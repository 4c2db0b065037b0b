/*
 * Android-lifecycle view model that holds the core agenda-detail view model together with the
 * navigation services and dialog view models the activity binds to. The constructor passes two of
 * the navigation services to the core, and Editar passes the other two on each call. The
 * constructor also turns the core's message streams into states for the loading and success
 * dialogs.
 */
#region using

using System;
using System.Reactive.Linq;
using App.Droid.Utils.UI;
using App.Droid.Utils.UI.Navegacao;
using Core.Agenda;
using Core.Agenda.UI;
using Core.Clientes.Atendimentos.UI;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;

#endregion

namespace App.Droid.Agenda;

public sealed class DetalheAgendaAndroidViewModel : AndroidX.Lifecycle.ViewModel
{
	#region Properties

	public NavegacaoParaActivityService<EdicaoEventoParametros> NavegarParaEdicaoEvento { get; } = new();
	public NavegacaoParaActivityService<EdicaoAtendimentoParametros> NavegarParaEdicaoAtendimento { get; } = new();
	public NavegacaoParaActivityService<EdicaoResultadoAtendimentoParametros> NavegarParaEdicaoResultadoAtendimento { get; } = new();
	public NavegacaoParaActivityService<int> NavegarParaDetalheCliente { get; } = new();
	public DetalheAgendaViewModel ViewModelCore { get; }
	public CarregandoDialogAndroidViewModel CarregandoDialogViewModel { get; } = new();
	public SucessoDialogViewModel SucessoDialogViewModel { get; } = new();

	#endregion
	
	#region Constructors & Destructors

	public DetalheAgendaAndroidViewModel(DetalheAgendaParametros argumentosDaNavegacao)
	{
		ViewModelCore = new DetalheAgendaViewModel(argumentosDaNavegacao, NavegarParaEdicaoResultadoAtendimento, NavegarParaDetalheCliente);

		// A non-blank message becomes a visible loading state with that text; a null or blank
		// message is passed on as the state type's default value.
		ViewModelCore.MensagensDeCarregamento.Select(mensagem => !string.IsNullOrWhiteSpace(mensagem) ? new CarregamentoDialogViewState(true, mensagem) : default!).Subscribe(CarregandoDialogViewModel.Atualizar);
		// Every success message opens the success dialog with an "Ok" button.
		ViewModelCore.MensagensDeSucesso.Subscribe(mensagem => SucessoDialogViewModel.Atualizar(new SucessoDialogViewState(true, mensagem, "Ok")));
	}
	#endregion

	#region Methods

	/// <summary>
	/// The async edit is started without being awaited; the core receives the event and attendance
	/// editing services and chooses between them.
	/// </summary>
	public void Editar() => TaskExceptions.TentarExecutar(ViewModelCore.EditarAsync(NavegarParaEdicaoEvento, NavegarParaEdicaoAtendimento));	

	#endregion
}
