/*
 * Select list of the salespeople who can be assigned to an order. It fills the list with the
 * collaborators available for a client and shows each by name. It moves the choice between the
 * list and the order's CriadorID.
 */
using Core.Colaboradores;
using Core.Colaboradores.Equipes;
using Core.Infraestrutura;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos
{
    public class VendedorDisponivelParaOPedidoSelectViewModel : SelectViewModel
	{
		private readonly ObterColaboradoresDisponiveisParaOPedidoUsecase _obterColaboradoresDisponiveisParaOPedidoUsecase;
		private readonly EquipeGatewaySQLite _equipeGateway;

		public VendedorDisponivelParaOPedidoSelectViewModel() : base("Vendedores disponíveis para o pedido", false)
		{
			_obterColaboradoresDisponiveisParaOPedidoUsecase = ObterColaboradoresDisponiveisParaOPedidoUsecaseFactory.Make();
			_equipeGateway = EquipeGatewaySQLiteFactory.Make();
		}

		public bool ColaboradorEhResponsavelPorAlgumaEquipe()
		{
			return _equipeGateway.VerificaSeOColaboradorEhResponsavelPorAlgumaEquipe();
		}

		/// <summary>
		/// Fetches the available collaborators for the client and appends them through the base
		/// class's AdicionarItens.
		/// </summary>
		public void AdicionaNoSelectViewOsVendedoresDisponiveisParaOCliente(int clienteID)
		{
			List<IColaborador> vendedories = _obterColaboradoresDisponiveisParaOPedidoUsecase.Executar(clienteID);

			AdicionarItens(ConverterVendedoresParaViewModel(vendedories));
		}

		private IEnumerable<SelectItemViewModel> ConverterVendedoresParaViewModel(IEnumerable<IColaborador> vendedores)
		{
			// The Select index becomes the display order, so the first collaborator returned gets
			// ordem 0, the second 1, and so on.
			return vendedores.Select((vendedor, ordem) => ConverterVendedorParaItemViewModel(vendedor, ordem)).ToList();
		}

		private SelectItemViewModel ConverterVendedorParaItemViewModel(IColaborador vendedor, int ordem)
		{
			var texto = ObterTextoASerApresentado(vendedor);

			// The collaborator's ID is the item id, which AtribuirAoPedido later copies into
			// CriadorID.
			return new SelectItemViewModel(vendedor.ID, texto, ordem, false);
		}

		private static string ObterTextoASerApresentado(IColaborador vendedor)
		{
			return vendedor.Nome;
		}

		public void AtribuirAoPedido(Pedido pedido)
		{
			// Copies the selected item's id into CriadorID. A null Selecionado throws.
			pedido.CriadorID = Selecionado.Id;
		}
        public void ObterDoPedido(Pedido pedido)
		{
            // Wraps CriadorID as a nullable and passes it to SelecionarItemOuDefault, so the
            // current creator is matched against the list items' ids.
            var selected = new int?(pedido.CriadorID);
            SelecionarItemOuDefault(selected);
		}
	}
}
