/*
 * Category lookups, each scoped to a representada except the one that starts from an order. Of the
 * two lookups by ID list, one takes a List and the other any IEnumerable.
 */
using System.Collections.Generic;

namespace Core.Categorias
{
    public interface ICategoriaGateway
    {
        IEnumerable<ICategoria> ObterTodasAsCategorias(int representadaID);
        IEnumerable<ICategoria> ObterTodasAsCategoriasVinculadasAoPedido(int pedidoId);
        IEnumerable<ICategoria> ObterSubcategoriasPorListaDeCategoriasIds(int representadaId, List<int> categoriasIds);
        IEnumerable<ICategoria> BuscarCategoriasPorListaDeIds(int representadaId, IEnumerable<int> ids);
    }
}
