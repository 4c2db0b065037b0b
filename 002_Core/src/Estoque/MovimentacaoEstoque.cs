/*
 * Stock movement row in pedidos_movimentacaoestoquemobile, serialized opt-in for sync. The gateway
 * writes one row per order item. Quantidade is summed per product and company to give the local
 * stock balance. The foreign key IDs link each movement to its product, order, item, collaborator
 * and company.
 */
using System;
using Core.Colaboradores;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Pedidos;
using Core.Produtos;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Estoque
{
	[Table("pedidos_movimentacaoestoquemobile")]
	[JsonObject(MemberSerialization.OptIn)]
	public class MovimentacaoEstoque : ModelBase
	{
		[Column("quantidade"), JsonProperty("quantidade")]
		public decimal Quantidade { get; set; }

		/// <summary>
		/// Indexed; the stock balance query filters on this column together with empresa_id.
		/// </summary>
		[Column("produto_id"), JsonProperty("produto_id"), ReferenciaModel(typeof(Produto)), Indexed]
		public int ProdutoID { get; set; }

		[Column("item_pedido_id"), JsonProperty("item_pedido_id"), ReferenciaModel(typeof(ItemPedido))]
		public int ItemPedidoID { get; set; }

		[Column("pedido_id"), JsonProperty("pedido_id"), ReferenciaModel(typeof(Pedido))]
		public int PedidoID { get; set; }

		[Column("colaborador_id"), JsonProperty("colaborador_id"), ReferenciaModel(typeof(Colaborador))]
		public int ColaboradorID { get; set; }

		[Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
		public int EmpresaID { get; set; }

		[Column("data"), JsonProperty("data")]
		public DateTime Data { get; set; }
	}
}
