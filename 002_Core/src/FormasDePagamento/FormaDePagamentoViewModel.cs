/*
 * Select view model for an order's payment method. Make loads the non-deleted methods of the
 * logged-in company in display order. Each method becomes an item whose position is its index in
 * that order. ObterDoPedido selects the order's current method, and AtribuirAoPedido writes the
 * selection back to the order.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;
using Core.Pedidos;

namespace Core.FormasDePagamento
{
	public class FormaDePagamentoViewModel : SelectViewModel
	{
		#region Constructors

		public FormaDePagamentoViewModel() : base("Forma de Pagamento", true)
		{
		}

		#endregion

		#region PublicProperties

		/// <summary>
		/// The input is shown only when there is at least one non-empty option.
		/// </summary>
		public bool InputDeveSerApresentadoAoUsuario => ExistemOpcoesNaoVazias;

		#endregion

		#region PublicMethods

		public static FormaDePagamentoViewModel Make()
		{
			var gatewayFormaDePagamento = FormaDePagamentoGatewaySQLiteFactory.Make();
			var formasDePagamento = gatewayFormaDePagamento.Buscar();

			var formaDePagamentoViewModel = new FormaDePagamentoViewModel();
			formaDePagamentoViewModel.AdicionarItens(ConverterContatosEmViewModels(formasDePagamento));

			return formaDePagamentoViewModel;
		}

		public void ObterDoPedido(Pedido pedido)
		{
			SelecionarItemOuDefault(pedido.FormaPagamentoID);
		}

		public void AtribuirAoPedido(Pedido pedido)
		{
			// Selecionado is read directly, so a selection must exist before this is called.
			pedido.FormaPagamentoID = Selecionado.Id;
		}

		#endregion

		#region PrivateMethods

		private static IEnumerable<SelectItemViewModel> ConverterContatosEmViewModels(IEnumerable<FormaPagamento> formasDePagamento)
		{
			// Index i becomes the item's position, so the first method in sorted order is 0.
			return formasDePagamento.Select((t, i) => new SelectItemViewModel(t.ID, t.Nome, i, false));
		}

		#endregion
	}
}
