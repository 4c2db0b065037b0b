/*
 * Check-in dialog presenter for duplicating an order. It returns the success state exactly as
 * given, ignoring whether the check-in succeeded. It relabels the confirmation button to say the
 * order will be duplicated and copies every other setting from the base state.
 */
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;

namespace Core.Pedidos.Criacao
{
    public class DuplicarPedidoCheckInCheckOutDialogPresenter : CheckInCheckOutDialogPresenter
    {
        public DuplicarPedidoCheckInCheckOutDialogPresenter(IDialogView dialogView, bool possuiOutroClienteEmCheckIn)
            : base(dialogView, possuiOutroClienteEmCheckIn) { }

        public override SucessoDialogViewState ExibirSucesso(SucessoDialogViewState viewState, bool isCheckedIn)
        {
            return viewState;
        }

        protected override DialogViewState ObterSolicitarConfirmacaoDeCheckInViewState()
        {
            var viewState = base.ObterSolicitarConfirmacaoDeCheckInViewState();

            var botaoPositivo = viewState.BotaoPositivo.Copiar(texto: "Confirmar e duplicar pedido");

            return viewState.Copiar(botaoPositivo:botaoPositivo);
        }
    }
}
