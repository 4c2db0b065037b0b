/*
 * Maps online orders to the pedidos_pedidoonline table, reusing the Pedido mapping, while JSON
 * serialises only members marked with JsonProperty. The item, custom-field and service lists are
 * ignored by SQLite and tagged with the key linking each child back to this order.
 */
using System.Collections.Generic;
using Core.Clientes.Atendimentos;
using Core.Pedidos.CamposCustom;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Pedidos
{
    [Table("pedidos_pedidoonline")]
    [JsonObject(MemberSerialization.OptIn)]
    public class PedidoOnline : Pedido
    {
        [Ignore]
        [JsonProperty("itens")]
        [ModelAninhado(typeof(ItemPedidoOnline), "PedidoID")]
        public List<ItemPedidoOnline> ItemsPedido { get; set; }

        [Ignore]
        [JsonProperty("campos_custom_pedido")]
        [ModelAninhado(typeof(CampoCustomPedidoOnline), "PedidoID")]
        public List<CampoCustomPedidoOnline> CamposCustomPedido { get; set; }
        
        public override void OnAntesSalvarItemQueVeioDaSincronizacao()
        {
            // Deletes this order's stored items first. It then copies each incoming item's
            // promotion and policy rules from the properties filled during synchronisation into
            // the regular ones.
            new ItemPedidoOnlineGatewaySQLite().DeletarItensDoPedido(this);

            foreach (var item in ItemsPedido)
            {
                item.RegrasItemPedidoPromocao =
                    item.RegrasItemPedidoPromocaoQueVemDuranteASincronizacao;
                item.RegrasItemPedidoPolitica = item.RegrasItemPedidoPoliticaQueVemDuranteASincronizacao;
            }
        }

        [Ignore]
        [JsonProperty("atendimentos")]
        [ModelAninhado(typeof(AtendimentoPedido), "PedidoId")]
        public List<AtendimentoPedido> AtendimentosVinculados { get; set; } = new List<AtendimentoPedido>();
    }
}
