/*
 * Chooses the customer title and subtitle for an order from ClienteNomeFantasia,
 * ClienteRazaoSocial and ClienteCNPJ, with fixed prompt texts when fields are blank.
 */
namespace Core.Pedidos
{
    public class InformacoesDoClienteDoPedidoPresenter
    {
        public static (string TituloDoCliente, string SubtituloDoCliente) Apresentar(IPedido pedido)
        {
			var nomeFantasia = pedido.ClienteNomeFantasia;
			var razaoSocial = pedido.ClienteRazaoSocial;
			var cnpj = pedido.ClienteCNPJ;

			if (string.IsNullOrWhiteSpace(razaoSocial))
				return ("Cliente", "Toque para selecionar...");

			// Without a trade name, the RazaoSocial becomes the title and the CNPJ, if present,
			// fills the subtitle.
			if (string.IsNullOrWhiteSpace(nomeFantasia))
			{
				if (string.IsNullOrWhiteSpace(cnpj))
					return (razaoSocial, "Toque para alterar...");

				return (razaoSocial, cnpj);
			}

			return (nomeFantasia, razaoSocial);
		}
	}
}
