/*
 * Stores online orders' custom-field values in their own SQLite table, keeping every base-class
 * member.
 */
using Newtonsoft.Json;
using SQLite;

namespace Core.Pedidos.CamposCustom
{
    [Table("pedidos_campocustompedidoonline")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CampoCustomPedidoOnline : CampoCustomPedido
    {
    }
}
