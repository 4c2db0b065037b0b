/*
 * Value-type ITipoPedido built in memory. Only ID and Nome are set, which leaves EmpresaId at 0
 * and Excluido false.
 */
namespace Core.Pedidos.TiposDePedido
{
    public struct TipoPedidoStruct : ITipoPedido
    {
        public TipoPedidoStruct(int id, string nome) : this()
        {
            ID = id;
            Nome = nome;
        }

        public int ID { get; }

        public string Nome { get; }

        public int EmpresaId { get; }

        public bool Excluido { get; }
    }
}
