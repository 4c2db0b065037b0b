/*
 * Marks agenda events as done. Visits to a client, when the check-in feature is available, go
 * through the check-in/check-out view model; every other event goes through a yes/no confirmation.
 * Changes to the wrapped view model's loading and success dialogs are relayed into two string
 * streams, with an empty string emitted when a dialog is hidden. A plain completion adds its own
 * success message to the success stream. Each public entry point awaits Initialization, which
 * waits for the wrapped view model's initialization, and completing an event also fills missing
 * times on the atendimento generated for it.
 */
using Core.Clientes.Atendimentos;
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Roteirizacao.UseCases;
using ReactiveUI;
using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using System.Threading.Tasks;

namespace Core.Agenda.UI
{
    public sealed class RealizarEventoViewModel : ReactiveObject, IAsyncInitialization
    {
        private readonly CheckInCheckOutViewModel _checkInCheckOutViewModel;
        private readonly Subject<string> _mensagensDeCarregamento = new Subject<string>();
        private readonly Subject<string> _mensagensDeSucesso = new Subject<string>();

        public RealizarEventoViewModel(CheckInCheckOutViewModel checkInCheckOutViewModel)
        {
            _checkInCheckOutViewModel = checkInCheckOutViewModel;
            AoAtualizarCarregamentoDialogViewState(_checkInCheckOutViewModel.CarregamentoDialogViewState);
            AoAtualizarSucessoDialogViewState(_checkInCheckOutViewModel.SucessoDialogViewState);
            _checkInCheckOutViewModel.AtualizouCarregamentoDialogViewState += AoAtualizarCarregamentoDialogViewState;
            _checkInCheckOutViewModel.AtualizouSucessoDialogViewState += AoAtualizarSucessoDialogViewState;

            Initialization = InitAsync();
        }

        private void AoAtualizarCarregamentoDialogViewState(CarregamentoDialogViewState viewState)
        {
            // A hidden dialog emits an empty string, which tells subscribers that no message
            // should be shown.
            var mensagem = viewState.EhVisivel ? viewState.TextoDoProgresso : string.Empty;

            _mensagensDeCarregamento.OnNext(mensagem);
        }

        private void AoAtualizarSucessoDialogViewState(SucessoDialogViewState viewState)
        {
            var mensagem = viewState.EhVisivel ? viewState.TextoDoSucesso : string.Empty;

            _mensagensDeSucesso.OnNext(mensagem);
        }

        public Task Initialization { get; }
        public IObservable<string> MensagensDeCarregamento => _mensagensDeCarregamento;
        public IObservable<string> MensagensDeSucesso => _mensagensDeSucesso;

        private async Task InitAsync()
        {
            await _checkInCheckOutViewModel.Initialization;
        }

        public async Task RealizarComConfirmacaoAsync(int eventoId, IDialogView dialogView)
        {
            await Initialization;

            Evento evento = await AppTask.Run(() => AgendaService.ObterEvento(eventoId));
            if (evento == null) return;

            // The visit path needs a client id above 0, the Visita type and access to check-in.
            // Because && short-circuits, the access check runs on a background task only when the
            // first two conditions hold.
            bool EhEventoDeVisitaComAcessoARecursoDeCheckin = evento.ClienteId > 0 && evento.TipoEnum == TiposDeEventoEnum.Visita &&
                await AppTask.Run(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);

            if (EhEventoDeVisitaComAcessoARecursoDeCheckin)
            {
                await RealizarEventoDeVisitaAsync(dialogView, eventoId);
            }
            else
            {
                if (await SolicitarConfirmacaoAsync(dialogView) == false) return;
                await RealizarAsync(eventoId);
            }
        }

        public async Task RealizarComConfirmacaoAsync(ItemProgramadoAgendaViewState item, IDialogView dialogView)
        {
            await Initialization;

            // This is the same rule as the id-based overload, but it is read from the item's
            // summary because the item may not exist in the database yet.
            bool EhEventoComputadoDeVisitaComAcessoARecursoDeCheckin = item.Sumario.IdDoCliente > 0
                && item.Sumario.Tipo == TiposDeEventoEnum.Visita
                && await AppTask.Run(AtendimentoService.PossuiAcessoAoRecursoDeCheckInCheckOut);

            if (EhEventoComputadoDeVisitaComAcessoARecursoDeCheckin)
            {
                // A routing item that is computed but not yet stored is persisted here so the
                // later steps get a real event id. On the visit path this happens before any
                // dialog; on the other path it happens only after confirmation, so declining
                // creates nothing.
                item = await CriarEventoDoRoteiroUseCase.CriarEventoNoBancoSeForEventoComputadoDeRoteirizacaoAsync(item);
                await RealizarEventoDeVisitaAsync(dialogView, item.Sumario.Id);
            }
            else
            {
                if (await SolicitarConfirmacaoAsync(dialogView) == false) return;
                item = await CriarEventoDoRoteiroUseCase.CriarEventoNoBancoSeForEventoComputadoDeRoteirizacaoAsync(item);
                await RealizarAsync(item.Sumario.Id);
            }
        }

        private static async Task<bool> SolicitarConfirmacaoAsync(IDialogView dialogView)
        {
            // Returns false only when the dialog answer equals false; any other answer counts as
            // confirmation.
            var resposta = await IDialogViewSolicitarConfirmacao.SolicitarConfirmacao(dialogView,
                "Deseja marcar este evento como realizado?",
                string.Empty,
                "Marcar como realizado",
                "Agora não");
            if (resposta == false) return false;
            return true;
        }

        public async Task RealizarAsync(int eventoId)
        {
            // The steps run in order: the event is completed, then its generated atendimento is
            // filled, and only then is the success message emitted.
            await ListagemAgendaController.RealizarItemProgramadoAsync(eventoId);
            await PreencherAtendimentoGerado(eventoId);
            _mensagensDeSucesso.OnNext("Evento marcado como realizado!");
        }

        private async Task PreencherAtendimentoGerado(int eventoId)
        {
            await AppTask.Run(() =>
            {
                var atendimento = AtendimentoService.ObterAtendimentoPorEvento(eventoId);

                // An event with no linked atendimento is left as is.
                if (atendimento is null) return;

                var agora = DateTime.Now;
                // Only missing times are set, and both use the same instant. For example, an
                // atendimento with a start time keeps it and gets DataFim set to now.
                atendimento.DataInicio ??= agora;
                atendimento.DataFim ??= agora;
                AtendimentoGateway.Salvar(atendimento);
            });
        }

        private async Task RealizarEventoDeVisitaAsync(IDialogView dialogView, int idDoEvento)
        {
            // While the check-in/check-out view model is busy, the call returns silently without
            // doing anything.
            if (_checkInCheckOutViewModel.IsBusy) return;

            var visita = await ListagemAgendaController.ObterItemProgramadoAsync(idDoEvento);
            if (visita.SituacaoDaVisita is not null)
            {
                switch (visita.SituacaoDaVisita.Value)
                {
                    // A scheduled visit first sets the client and event on the check-in view
                    // model, then asks for check-in. A started visit asks for check-out, and a
                    // finished visit is simply marked as done.
                    case SituacaoDaVisita.VisitaProgramada:
                        _checkInCheckOutViewModel.AtribuirClienteEmExibicao(visita.Sumario.IdDoCliente.Value);
                        _checkInCheckOutViewModel.AtribuirEventoEmExibicao(visita.Sumario.Id);
                        await _checkInCheckOutViewModel.NotificarIntencaoDeCheckInParaOEventoAsync(dialogView);
                        return;

                    case SituacaoDaVisita.VisitaIniciada:
                        await _checkInCheckOutViewModel.NotificarIntencaoDeCheckOutAsync(dialogView);
                        return;

                    case SituacaoDaVisita.VisitaRealizada:
                        await RealizarAsync(visita.Sumario.Id);
                        return;
                }
            }

            // A null situation, or any value not handled above, is only logged; nothing is thrown
            // and the event stays as it was.
            var ex = new InvalidOperationException("Evento de visita está com uma situação inválida.");
            DevLogGateway.LogarErro(ex, new Dictionary<string, string>
            {
                { "EventoId", idDoEvento.ToString() },
                { "Situação", visita.SituacaoDaVisita?.ToString() ?? string.Empty }
            });
        }
    }
}
