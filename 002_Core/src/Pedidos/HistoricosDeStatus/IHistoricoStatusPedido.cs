/*
 * Read-only view of one entry in an order's status history: the custom status name, a note and the
 * creation time.
 */
using System;

namespace Core.Pedidos.HistoricosDeStatus
{

    public interface IHistoricoStatusPedido
    {
        int ID { get; }
        int EmpresaId { get; }
        string Anotacao { get; }
        DateTime DataCriacao { get; }
        int PedidoId { get; }
        string StatusCustomNome { get; }
    }
}
