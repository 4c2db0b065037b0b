/*
 * Chooses one of three presenter calls for an order. When Origem, with null read as 0, is not 7,
 * the B2B status is hidden. Otherwise StatusB2B, with null read as 0, decides: 1 shows the open
 * state, and any other value shows the concluded state. The two overloads apply the same rules to
 * IPedido and PedidoUi.
 */
using Core.Pedidos.UI;

namespace Core.Pedidos
{
    public class ExibicaoDoStatusB2BUsecase
    {
        private IExibicaoDoStatusB2BPresenter presenter;

        public ExibicaoDoStatusB2BUsecase(IExibicaoDoStatusB2BPresenter exibicaoDoStatusB2BPresenter)
        {
            this.presenter = exibicaoDoStatusB2BPresenter;
        }

        public void Executar(IPedido pedido)
        {
            // Example: Origem 7 with StatusB2B null reads the status as 0 and shows the concluded
            // state.
            if (pedido.Origem.GetValueOrDefault(0) == 7)
            {
                if (pedido.StatusB2B.GetValueOrDefault(0) == 1)
                {
                    this.presenter.MostrarStatusB2BEmAberto();
                }
                else
                {
                    this.presenter.MostrarStatusB2BConcluido();
                }
            }
            else
            {
                this.presenter.EsconderStatusB2B();
            }
        }

        public void Executar(PedidoUi pedido)
        {
            if (pedido.Origem.GetValueOrDefault(0) == 7)
            {
                if (pedido.StatusB2B.GetValueOrDefault(0) == 1)
                {
                    this.presenter.MostrarStatusB2BEmAberto();
                }
                else
                {
                    this.presenter.MostrarStatusB2BConcluido();
                }
            }
            else
            {
                this.presenter.EsconderStatusB2B();
            }
        }
    }
}
