/*
 * ArgumentException thrown with a message built from an attendance and an order whose clients
 * differ. The message names both record IDs and, on separate lines, both client IDs.
 */
using Core.Pedidos;
using System;
using System.Text;

namespace Core.Clientes.Atendimentos.Excecoes
{
    public class ClienteDoPedidoDeveSerOMesmoDoAtendimentoException : ArgumentException
    {
        public ClienteDoPedidoDeveSerOMesmoDoAtendimentoException(Atendimento atendimento, Pedido pedido)
            : base(message: ObterMensagem(atendimento, pedido))
        {

        }

        private static string ObterMensagem(Atendimento atendimento, Pedido pedido)
        {
            // Example: order 7, attendance 3 and clients 10 and 12 give three lines, the last
            // being "Cliente do Pedido: 12" with no trailing line break.
            var mensagem = new StringBuilder($"O Cliente do Pedido ({pedido.ID}) deve ser o mesmo do Atendimento ({atendimento.ID}).");
            mensagem.AppendLine();
            mensagem.AppendLine($"Cliente do Atendimento: {atendimento.ClienteId}");
            mensagem.Append($"Cliente do Pedido: {pedido.ClienteID}");
            return mensagem.ToString();
        }
    }
}
