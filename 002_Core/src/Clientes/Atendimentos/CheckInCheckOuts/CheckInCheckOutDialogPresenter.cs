/*
 * Builds the Portuguese texts and dialog states shown around a check-in or check-out, and forwards
 * confirmation and error dialogs to an IDialogView. The isCheckedIn flag picks the wording, but
 * its meaning shifts between methods. In ExibirSucesso it describes the state after the action, so
 * true reports a finished check-in. In ExibirCarregamento and
 * SolicitarConfirmacaoDeCheckInCheckOut it describes the state before the action, so true means a
 * check-out is under way or being asked for. View states are never changed in place; each method
 * returns a copy made with Copiar.
 */
using Core.Infraestrutura.UI;

namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public class CheckInCheckOutDialogPresenter
    {
        private readonly IDialogView _dialogView;
        /// <summary>
        /// Fixed at construction; it only changes which check-out prompt
        /// SolicitarConfirmacaoDeCheckOut shows.
        /// </summary>
        private readonly bool _possuiOutroClienteEmCheckIn;

        public CheckInCheckOutDialogPresenter(IDialogView dialogView, bool possuiOutroClienteEmCheckIn)
        {
            _dialogView = dialogView;
            _possuiOutroClienteEmCheckIn = possuiOutroClienteEmCheckIn;
        }

        /// <summary>
        /// Example: isCheckedIn true gives "Check-In realizado com sucesso!" with the button
        /// "Prosseguir", and false gives "Check-Out realizado com sucesso!" with "Finalizar".
        /// </summary>
        public virtual SucessoDialogViewState ExibirSucesso(SucessoDialogViewState viewState, bool isCheckedIn)
        {
            var texto = (isCheckedIn ? "Check-In" : "Check-Out") + " realizado com sucesso!";
            var textoDoBotaoDeFinalizar = isCheckedIn ? "Prosseguir" : "Finalizar";
            return viewState.Copiar(ehVisivel: true, textoDoSucesso: texto, textoDoBotao: textoDoBotaoDeFinalizar);
        }

        public CarregamentoDialogViewState EsconderCarregamento(
            CarregamentoDialogViewState carregamentoDialogViewState,
            bool isCheckedIn)
        {
            // Only visibility changes; the progress text from ExibirCarregamento stays in the
            // returned copy.
            return carregamentoDialogViewState.Copiar(ehVisivel: false);
        }

        public CarregamentoDialogViewState ExibirCarregamento(
            CarregamentoDialogViewState viewState,
            bool isCheckedIn)
        {
            // True means the user is already checked in, so the action in progress is a check-out.
            var acao = isCheckedIn ? "Check-Out" : "Check-In";
            var texto = $"Fazendo {acao}...";

            return viewState.Copiar(ehVisivel: true, textoDoProgresso: texto);
        }

        public async System.Threading.Tasks.Task NotificarExcecao(System.Exception exception)
        {
            // The dialog text is the same whatever exception is passed.
            await _dialogView.NotificarExcecao(
                viewState: new DialogViewState(
                    "Algo inesperado aconteceu",
                    "Aguarde alguns instantes e tente novamente.",
                    new DialogButtonViewState("Ok", DialogButtonType.Positivo)));
        }

        /// <summary>
        /// Protected and virtual, so a subclass can change the check-in prompt that
        /// SolicitarConfirmacaoDeCheckIn uses.
        /// </summary>
        protected virtual DialogViewState ObterSolicitarConfirmacaoDeCheckInViewState()
        {
            return DialogViewState.MakeSolicitarConfirmacaoViewState(
                titulo: "Deseja fazer check-in?",
                mensagem: "Lembre-se de fazer check-in ao iniciar uma visita.",
                confirmacao: "Fazer Check-in",
                negacao: "Agora não");
        }

        public async System.Threading.Tasks.Task<bool> SolicitarConfirmacaoDeCheckInCheckOut(bool isCheckedIn)
        {
            // Being checked in means the next action is a check-out, so that prompt is asked for.
            if (isCheckedIn)
            {
                return await SolicitarConfirmacaoDeCheckOut(_dialogView);
            }

            return await SolicitarConfirmacaoDeCheckIn(_dialogView);
        }

        protected async System.Threading.Tasks.Task<bool> SolicitarConfirmacaoDeCheckIn(IDialogView dialogView)
        {
            return await dialogView.SolicitarConfirmacao(ObterSolicitarConfirmacaoDeCheckInViewState());
        }

        private async System.Threading.Tasks.Task<bool> SolicitarConfirmacaoDeCheckOut(IDialogView dialogView)
        {
            // When another client already holds the check-in, the prompt tells the user that a
            // check-out is required before continuing, rather than merely reminding them.
            if (_possuiOutroClienteEmCheckIn)
            {
                return await dialogView.SolicitarConfirmacao(
                    titulo: "Check-in em andamento",
                    mensagem: "Para prosseguir, você precisa fazer o check-out.",
                    confirmacao: "Fazer Check-out",
                    negacao: "Agora não");
            }

            return await dialogView.SolicitarConfirmacao(
                titulo: "Deseja fazer check-out?",
                mensagem: "Lembre-se de fazer check-out ao finalizar uma visita.",
                confirmacao: "Fazer Check-out",
                negacao: "Agora não");
        }

        /// <summary>
        /// Shown when the device has no GPS support; the single button only acknowledges the
        /// message.
        /// </summary>
        public async System.Threading.Tasks.Task NotificarExcecaoDeServicoDeLocalizacaoNaoSuportadoException()
        {
            await _dialogView.NotificarExcecao(
                viewState: new DialogViewState(
                    "Check-in não disponível.",
                    "Seu dispositivo não suporta o sistema GPS. Por isso, você não poderá utilizar o recurso de Check-in.",
                    new DialogButtonViewState("Entendi", DialogButtonType.Positivo)));
        }

        public async System.Threading.Tasks.Task NotificarExcecaoDeServicoDeLocalizacaoDesabilitadoException()
        {
            // The button text points to the settings, but what pressing it does is left to the
            // IDialogView implementation.
            await _dialogView.NotificarExcecao(
                viewState: new DialogViewState(
                    "GPS desligado",
                    "Ligue o GPS do seu dispositivo para utilizar o recurso Check-in/Check-out.",
                    new DialogButtonViewState("Ir para configurações", DialogButtonType.Positivo)));
        }

        public async System.Threading.Tasks.Task NotificarExcecaoDePermissaoNegadaException()
        {
            await _dialogView.NotificarExcecao(
                viewState: new DialogViewState(
                    "Permissão negada.",
                    "Para utilizar o check-in/out você precisa conceder a permissão de localização.",
                    new DialogButtonViewState("Ir para configurações", DialogButtonType.Positivo)));
        }
    }
}
