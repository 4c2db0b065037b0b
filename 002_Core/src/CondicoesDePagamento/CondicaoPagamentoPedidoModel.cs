/*
 * Plain ID and name pair with no table-mapping attributes.
 */
using SQLite;

namespace Core.CondicoesDePagamento
{
    public class CondicaoPagamentoPedidoModel
    {
        public int Id { get; set; }
        public string Nome { get; set; }
    }
}
