/*
 * Defines the exception raised when no link exists between a given atendimento and pedido for an
 * empresa. It derives from EntidadeInexistenteException, so a handler for that base type also
 * catches it.
 */
using Core.Agenda;
using Core.Clientes;
using Core.Clientes.Atendimentos;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Clientes.Atendimentos
{
    public class AtendimentoPedidoInexistenteException : Infraestrutura.Exceptions.EntidadeInexistenteException
    {
        /// <summary>
        /// The message embeds all three ids, and VincularPedidoUsecase catches this exact type to
        /// decide when a new link must be created.
        /// </summary>
        public AtendimentoPedidoInexistenteException(int empresaId, int atendimentoId, int pedidoId) :
            base("Não existe Vinculo entre o Atendimento '" + atendimentoId + "' e o Pedido '" + pedidoId + "' " +
                                            "para empresa '" + empresaId + "'.")
        {
        }
    }
}
