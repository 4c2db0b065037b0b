/*
 * Checks whether a client may use a representada in an order and reports a denial to the
 * presenter. An allowed case reports nothing, so callers read the presenter afterwards.
 */
using Core.Administrativo;
using Core.Clientes;

namespace Core.Representadas
{
	public class SelecionarRepresentadaUsecase
	{
		private readonly IRepresentadaClienteGateway representadaClienteGateway;
		private readonly ISelecionarRepresentadaPresenter presenter;

		public SelecionarRepresentadaUsecase(IRepresentadaClienteGateway representadaClienteGateway, ISelecionarRepresentadaPresenter presenter)
		{
			this.representadaClienteGateway = representadaClienteGateway;
			this.presenter = presenter;
		}

		public void Executar(int clienteID, int representadaID, string plano)
		{
			var podeConsultarPorRepresentadaPorCliente = new PermissaoEntity(plano);
			
			// The gateway is queried only when the plan enables per-client representada control.
			if (podeConsultarPorRepresentadaPorCliente.RepresentadaPorCliente && !representadaClienteGateway.TemAcesso(clienteID, representadaID))
			{
				presenter.SemAcessoARepresentadaDoPedido();
			}
		}
	}
}
