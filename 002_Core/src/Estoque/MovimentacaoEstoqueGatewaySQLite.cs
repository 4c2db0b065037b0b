/*
 * Keeps the local stock movements of one company, whose ID is fixed at construction.
 * SalvarMovimentacoes is the write path. It first deletes the order's movements whose items are
 * gone, or all of them when the status isn't "2". Then, for status "2", it updates or creates one
 * movement per item. ObterSaldoEmEstoqueDoProduto sums quantities into a balance.
 * ExcluirMovimentacoesSincronizadas removes movements whose orders already carry an online ID and
 * number.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Core.Pedidos;

namespace Core.Estoque
{
	public class MovimentacaoEstoqueGatewaySQLite : Gateway<MovimentacaoEstoque>
	{
		#region Vars

		private readonly int _empresaId;

		#endregion

		#region Constructors

		public MovimentacaoEstoqueGatewaySQLite(int empresaId)
		{
			_empresaId = empresaId;
		}

		#endregion

		#region PublicMethods

		/// <summary>
		/// Deletes only this company's movements whose order has both id_online and numero_online
		/// above zero.
		/// </summary>
		public void ExcluirMovimentacoesSincronizadas()
		{
			var query = $@"
				DELETE FROM pedidos_movimentacaoestoquemobile
				WHERE empresa_id = {_empresaId} AND id IN (
					SELECT m.id
					FROM pedidos_movimentacaoestoquemobile m
					INNER JOIN pedidos_pedido p ON (p.id = m.pedido_id)
					WHERE p.id_online > 0 AND p.numero_online > 0
				)
			";

			Executar(query);
		}

		/// <summary>
		/// The balance is the plain sum of the stored quantities. For example, movements of 3 and 2
		/// for a product give 5.
		/// </summary>
		public decimal ObterSaldoEmEstoqueDoProduto(int produtoID)
		{
			return ObterConexao().ExecuteScalar<decimal>(
				("SELECT SUM(quantidade) FROM pedidos_movimentacaoestoquemobile WHERE empresa_id = ? AND produto_id = ? LIMIT 1"),
				_empresaId,
				produtoID
			);
		}

		public void SalvarMovimentacoes(Pedido pedido)
		{
			// The delete must run first, because for any status other than "2" it removes every
			// movement of the order.
			DeletarMovimentacoesDeItensQueNaoFazemMaisParteDoPedido(pedido);

			if (pedido.Status != "2")
			{
				return;
			}

			var movimentacoes = Filtrar(m => m.PedidoID == pedido.ID && m.EmpresaID == _empresaId);

			foreach (var item in pedido.Itens)
			{
				// An item's existing movement is reused, so saving the order again updates it in
				// place instead of adding a second row.
				var movimentacao = movimentacoes.FirstOrDefault(m => m.ItemPedidoID == item.ID) ?? new MovimentacaoEstoque();
				AtualizarPropriedadesDaMovimentacao(movimentacao, pedido, item);
				Salvar(movimentacao);
			}
		}

		#endregion

		#region PrivateMethods

		private void AtualizarPropriedadesDaMovimentacao(MovimentacaoEstoque movimentacao, Pedido pedido, ItemPedido item)
		{
			movimentacao.Quantidade = item.Quantidade;
			movimentacao.ProdutoID = item.ProdutoID;
			movimentacao.ItemPedidoID = item.ID;
			movimentacao.PedidoID = pedido.ID;
			movimentacao.ColaboradorID = Sessao.sessao.ColaboradorId;
			movimentacao.EmpresaID = _empresaId;
			// Data is reset to the current time on every save, including updates.
			movimentacao.Data = System.DateTime.Now;
		}

		private void DeletarMovimentacoesDeItensQueNaoFazemMaisParteDoPedido(Pedido pedido)
		{
			var itensQueNaoDevemTerAMovimentacaoRemovida = ObterItensQueNaoDevemTerAMovimentacaoRemovida(pedido);

			var filtroDeItensCujaMovimentacaoDeveSerPreservada = ObterFiltroDeItensCujaMovimentacaoDeveSerPreservada(itensQueNaoDevemTerAMovimentacaoRemovida);

			// With items 7 and 9 the filter is " AND item_pedido_id NOT IN (7,9) ", so only
			// movements of removed items go. With an empty filter, all of the order's movements
			// are deleted.
			var query = $@"
				DELETE FROM pedidos_movimentacaoestoquemobile
				WHERE pedido_id = {pedido.ID} 
					AND empresa_id = {_empresaId} 
					{filtroDeItensCujaMovimentacaoDeveSerPreservada}
			";

			Executar(query);
		}

		private IEnumerable<ItemPedido> ObterItensQueNaoDevemTerAMovimentacaoRemovida(Pedido pedido)
		{
			// An empty list here means nothing is preserved.
			if (pedido.Status != "2")
			{
				return new List<ItemPedido>();
			}

			return pedido.Itens;
		}

		private string ObterFiltroDeItensCujaMovimentacaoDeveSerPreservada(IEnumerable<ItemPedido> itens)
		{
			if (!itens.Any())
			{
				return string.Empty;
			}

			// Item IDs are ints, joined with commas into the SQL text.
			return " AND item_pedido_id NOT IN (" + string.Join(",", itens.Select(i => i.ID)) + ") ";
		}

		#endregion
	}
}
