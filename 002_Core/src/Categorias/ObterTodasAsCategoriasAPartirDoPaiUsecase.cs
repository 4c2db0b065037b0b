/*
 * Expands a list of category ids to include all of their descendants. The gateway is queried once
 * per tree level with all of that level's ids. Duplicates are removed from the final list.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;

namespace Core.Categorias
{
    public class ObterTodasAsCategoriasAPartirDoPaiUsecase
    {
        readonly ICategoriaGateway _gateway;

        public ObterTodasAsCategoriasAPartirDoPaiUsecase(ICategoriaGateway gateway)
        {
            _gateway = gateway;
        }

        public IEnumerable<int> Executar(int representadaId, List<int> categoriaIds)
        {
            // Distinct removes ids that appear more than once, for example ids repeated in the
            // input.
            return ObterSubcategoriasRecursivamente(representadaId, categoriaIds)
                .Distinct();
        }

        IEnumerable<int> ObterSubcategoriasRecursivamente(int representadaId, List<int> categoriaIds)
        {
            // One gateway query covers a whole level: the ids passed in are the parents, and the
            // query returns their direct subcategories.
            var subcategoriaIds = _gateway.ObterSubcategoriasPorListaDeCategoriasIds(representadaId, categoriaIds)
                .Select(subcategoria => subcategoria.ID)
                .ToList();

            if (subcategoriaIds.None())
            {
                return categoriaIds;
            }

            var subcategorias = ObterSubcategoriasRecursivamente(representadaId, subcategoriaIds);

            // Each level is placed before its descendants. Starting from [1] with children [2, 3]
            // and grandchild [4], the result is 1, 2, 3, 4.
            return categoriaIds.Concat(subcategorias);
        }
    }
}
