/*
 * Check-out dialog presenter used after an order is finished from client detail. ExibirSucesso
 * returns the given view state unchanged, whatever the check-in status.
 */
using Core.Clientes.Atendimentos.CheckInCheckOuts;
using Core.Infraestrutura.UI;

namespace Core.Clientes
{
    public class DetalheClienteCheckOutAoFinalizarPedidoDialogPresenter :
        CheckInCheckOutDialogPresenter
    {
        public DetalheClienteCheckOutAoFinalizarPedidoDialogPresenter(
            IDialogView dialogView,
            bool possuiOutroClienteEmCheckIn)
            : base(dialogView, possuiOutroClienteEmCheckIn)
        {
        }

        public override SucessoDialogViewState ExibirSucesso(SucessoDialogViewState viewState, bool isCheckedIn)
        {
            return viewState;
        }
    }
}
