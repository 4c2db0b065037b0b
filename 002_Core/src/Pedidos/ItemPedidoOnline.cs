/*
 * Maps order items to the pedidos_itempedidoonline table and adds no members to ItemPedido.
 */
using Newtonsoft.Json;
using SQLite;

namespace Core.Pedidos
{
    [Table("pedidos_itempedidoonline")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ItemPedidoOnline : ItemPedido
    {
    }
}
