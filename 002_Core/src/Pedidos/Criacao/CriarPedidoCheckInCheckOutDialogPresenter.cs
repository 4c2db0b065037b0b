/*
 * Adapts the check-in/check-out dialog to the order-creation flow. It keeps the base presenter's
 * behaviour but returns the success state as given. It also rewrites the confirmation-request
 * state so that its message and positive button ask for a check-in before the order is created.
 */
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;

namespace Core.Pedidos.Criacao
{
    public class CriarPedidoCheckInCheckOutDialogPresenter : CheckInCheckOutDialogPresenter
    {
        public CriarPedidoCheckInCheckOutDialogPresenter(IDialogView dialogView, bool possuiOutroClienteEmCheckIn) 
            : base(dialogView, possuiOutroClienteEmCheckIn)
        {
        }

        /// <summary>
        /// Returns the given state untouched whatever isCheckedIn is, so the base implementation's
        /// success handling is replaced here.
        /// </summary>
        public override SucessoDialogViewState ExibirSucesso(SucessoDialogViewState viewState, bool isCheckedIn)
        {
            return viewState;
        }

        protected override DialogViewState ObterSolicitarConfirmacaoDeCheckInViewState()
        {
            var viewState = base.ObterSolicitarConfirmacaoDeCheckInViewState();

            // Only the positive button's text changes; the rest of the button comes from the base
            // state through Copiar.
            var botaoPositivo = viewState.BotaoPositivo.Copiar("Fazer check-in e criar pedido");
            
            return viewState.Copiar(mensagem: "Para prosseguir é necessário fazer check-in.",
                botaoPositivo: botaoPositivo);
        }
    }
}
