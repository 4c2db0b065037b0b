using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Categorias
{
    /// <summary>
    /// Reads the categories of one account, fixed at construction.
    /// </summary>
    public class CategoriaGatewaySQLite : Gateway<Categoria>, ICategoriaGateway
    {
        private readonly int _contaID;

        public CategoriaGatewaySQLite(int contaID)
        {
            _contaID = contaID;
        }

        /// <summary>
        /// Deleted categories are left out; the result is sorted by name.
        /// </summary>
        public IEnumerable<ICategoria> ObterTodasAsCategorias(int representadaID)
        {
            return ObterConexao().Table<Categoria>()
                .Where(c => c.Excluido == false && c.EmpresaID == _contaID && c.RepresentadaID == representadaID)
                .OrderBy(c => c.Nome)
                .ToList();
        }

        /// <summary>
        /// Categories of the products of the order's items that are not deleted, each once.
        /// </summary>
        public IEnumerable<ICategoria> ObterTodasAsCategoriasVinculadasAoPedido(int pedidoId)
        {
            var sql = @"SELECT DISTINCT categoria.*
                          FROM representadas_categoria AS categoria
                    INNER JOIN representadas_produto AS produto
                            ON produto.categoria_id = categoria.id
                    INNER JOIN pedidos_itempedido AS item
                            ON item.produto_id = produto.id
                         WHERE item.pedido_id = ?
                           AND item.empresa_id = ?
                           AND item.excluido = 0
                           AND categoria.empresa_id = ?";

            return ObterConexao().Query<Categoria>(sql, pedidoId, _contaID, _contaID);
        }

        /// <summary>
        /// Direct children (one level) of the given categories, deleted ones left out.
        /// </summary>
        public IEnumerable<ICategoria> ObterSubcategoriasPorListaDeCategoriasIds(int representadaId, List<int> categoriasIds)
        {
            return ObterConexao().Table<Categoria>()
                .Where(c => c.Excluido == false && c.EmpresaID == _contaID && c.RepresentadaID == representadaId)
                .Where(c => categoriasIds.Contains((int)c.CategoriaPaiID))
                .ToList();
        }

        /// <summary>
        /// Deleted categories are dropped even when their id is requested.
        /// </summary>
        public IEnumerable<ICategoria> BuscarCategoriasPorListaDeIds(int representadaId, IEnumerable<int> ids)
        {
            var listaDeIds = ids.ToList();

            return ObterConexao().Table<Categoria>()
                .Where(c => c.Excluido == false && c.EmpresaID == _contaID && c.RepresentadaID == representadaId)
                .Where(c => listaDeIds.Contains(c.ID))
                .ToList();
        }
    }
}
