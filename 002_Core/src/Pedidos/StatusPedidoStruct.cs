/*
 * Value type describing one order status: numeric id, display text, two color strings and a
 * visibility flag.
 */
namespace Core.Pedidos
{
    public struct StatusPedidoStruct
    {
        public int id { get; set; }
        public string texto { get; set; }
        public string corTexto { get; set; }
        public string cor { get; set; }
        public bool DeveSerExibidoAoUsuario { get; set; }
    }
}
