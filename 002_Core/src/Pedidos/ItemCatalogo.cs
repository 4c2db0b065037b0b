/*
 * Holds a catalog Produto with its ItemPedido, its grade items and its RegraAvaliada suggestions,
 * and maps them to JSON.
 */
using Core.PoliticasComerciais.DescontosEmLote;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Core.Pedidos
{
    /// <summary>
    /// With OptIn, only JsonProperty members are serialized, so PossuiSugestoes and Sugestoes never
    /// appear in the JSON.
    /// </summary>
    [JsonObject(MemberSerialization.OptIn)]
	public class ItemCatalogo
	{
		[JsonProperty("produto")]
		public Produtos.Produto Produto { get; set; }

		[JsonProperty("item_pedido")]
		public ItemPedido ItemPedido { get; set; }

		[JsonProperty("itens_grade")]
		public List<ItemPedido> ItensGrade { get; set; } = new List<ItemPedido>();

		[JsonIgnore]
		public bool PossuiSugestoes { get; set; }

		[JsonProperty("recalcular_preco_inicial")]
		public bool RecalcularPrecoInicial { get; set; }

		[JsonIgnore]
		public List<RegraAvaliada> Sugestoes { get; set; } = new List<RegraAvaliada>();
	}
}
