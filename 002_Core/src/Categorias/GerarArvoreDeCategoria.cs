/*
 * Turns a flat category list into a forest of view nodes in two passes. The first pass makes one
 * node per ID, and the second attaches each node to its parent.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Categorias
{
    public class GerarArvoreDeCategoria
    {
        public List<CategoriaViewStruct> Executar(List<ICategoria> todasAsCategoriasPermitidas)
        {
            var categorias = new Dictionary<int, CategoriaViewStruct>();

            foreach (var c in todasAsCategoriasPermitidas)
            {
                categorias[c.ID] = new CategoriaViewStruct()
                {
                    ID = c.ID,
                    Nome = c.Nome,
                    CategoriaPaiID = c.CategoriaPaiID,
                };
            }

            // Linking starts only after every node exists, so the order of the input does not
            // matter. A parent ID that is missing from the input throws KeyNotFoundException.
            foreach (var c in todasAsCategoriasPermitidas)
            {
                var viewStruct = categorias[c.ID];
                if (viewStruct.CategoriaPaiID.HasValue)
                {
                    var categoriaPai = categorias[viewStruct.CategoriaPaiID.Value];
                    viewStruct.CategoriaPai = categoriaPai;
                    viewStruct.CategoriaPai.Filhos.Add(viewStruct);
                }
            }

            // Only roots are returned. For example, 1, 2 (parent 1) and 3 (parent 2) give [1],
            // with 1.Filhos = [2] and 2.Filhos = [3].
            return categorias.Values.Where(x => !x.CategoriaPaiID.HasValue).ToList();
        }
    }
}
