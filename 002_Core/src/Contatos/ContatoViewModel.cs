/*
 * Builds the selectable contact list for an order and moves the selection between that list and
 * the order. Make starts from the client's contacts that are not deleted and may append the
 * order's current contact. It then turns each contact into a select item whose index is its
 * position. ObterDoPedido selects the order's contact, and AtribuirAoPedido writes the selection
 * back, clearing the id and name when the empty option is chosen.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Pedidos;

namespace Core.Contatos
{
    public class ContatoViewModel : SelectViewModel
    {
        public ContatoViewModel() : base("Contato", true)
        {
            
        }

        public static ContatoViewModel Make(Pedido pedido, Cliente cliente)
        {
            // The contacts are copied into a List so the order's contact can be appended.
            List<Contato> contatos = new List<Contato>(ObterContatosNaoExcluidos(cliente));
            AdicionarContatoCadastradoNoPedidoMasExcluido(pedido, cliente, contatos);
            ContatoViewModel viewModel = new ContatoViewModel();
            viewModel.AdicionarItens(ConverterContatosEmViewModels(contatos));

            return viewModel;
        }

        private static IEnumerable<Contato> ObterContatosNaoExcluidos(Cliente cliente)
        {
            return cliente.Contatos.Where(c => c.Excluido == false);
        }

        /// <summary>
        /// Appends the order's contact only when it exists, belongs to this same client and is not
        /// already listed. In practice this is a deleted contact of this client, so an order still
        /// shows the contact it already holds.
        /// </summary>
        private static void AdicionarContatoCadastradoNoPedidoMasExcluido(Pedido pedido, Cliente cliente, List<Contato> contatos)
        {
            Contato contatoPedido = MobileBD.bd.GetItem<Contato>(pedido.ContatoID);
            if (contatoPedido == null)
                return;
            // This check is true when the contact's ClienteID differs from cliente.ID. For
            // example, a contact of client 8 shown for client 5 makes the method return here
            // without adding it.
            if (ClienteDoContatoEhOMesmoDoClienteDoPedido(cliente, contatoPedido))
                return;
            if (ContatoEstaContidoNaLista(contatos, contatoPedido))
                return;

            contatos.Add(contatoPedido);
        }

        private static bool ContatoEstaContidoNaLista(List<Contato> contatos, Contato contatoPedido)
        {
            return contatos.Exists((c => c.ID == contatoPedido.ID));
        }

        private static bool ClienteDoContatoEhOMesmoDoClienteDoPedido(Cliente cliente, Contato contatoPedido)
        {
            return contatoPedido.ClienteID != cliente.ID;
        }

        public static ContatoViewModel Make()
        {
            return new ContatoViewModel();
        }

        private static IEnumerable<SelectItemViewModel> ConverterContatosEmViewModels(IEnumerable<Contato> transportadoras)
        {
            // Each contact becomes an item with its ID, its Nome and its index i in the list.
            return transportadoras.Select((t, i) => new SelectItemViewModel(t.ID, t.Nome, i, false));
        }

        public void ObterDoPedido(Pedido pedido)
        {
            SelecionarItemOuDefault(pedido.ContatoID);
        }

        public void AtribuirAoPedido(Pedido pedido)
        {
            SelectItemViewModel selecionado = Selecionado;
            // Choosing the empty option clears the order's contact instead of storing an id of 0
            // with a name.
            if (selecionado.OpcaoVazia)
            {
                pedido.ContatoID = 0;
                pedido.ContatoNome = string.Empty;
                return;
            }
            pedido.ContatoID = selecionado.Id;
            pedido.ContatoNome = selecionado.Texto;
        }

        /// <summary>
        /// Clears the contact the same way the empty option does, without needing a view model.
        /// </summary>
        public static void LimparContato(Pedido pedido)
        {
            pedido.ContatoNome = string.Empty;
            pedido.ContatoID = 0;
        }
    }
}
