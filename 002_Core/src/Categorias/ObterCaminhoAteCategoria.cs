/*
 * Walks a category up through its parents using a dictionary built once from the full list. When
 * an ID appears twice, the later category wins.
 */
using System.Collections.Generic;

namespace Core.Categorias
{
    public class ObterCaminhoAteCategoria
    {
        readonly Dictionary<int, ICategoria> _todasAsCategorias = new Dictionary<int, ICategoria>();

        public ObterCaminhoAteCategoria(IEnumerable<ICategoria> todasAsCategorias)
        {
            foreach (var c in todasAsCategorias)
            {
                _todasAsCategorias[c.ID] = c;
            }
        }

        /// <summary>
        /// Returns the category followed by its ancestors, so 3 under 2 under 1 gives [3, 2, 1].
        /// Null gives an empty list, and an unknown ID throws KeyNotFoundException.
        /// </summary>
        public IEnumerable<ICategoria> Executar(int? categoriaID)
        {
            if (categoriaID.HasValue)
            {
                var categoriaAtual = _todasAsCategorias[categoriaID.Value];
                var lt = new List<ICategoria>() { categoriaAtual };
                lt.AddRange(Executar(categoriaAtual.CategoriaPaiID));
                return lt;
            }
            else
                return new List<ICategoria>() { };
        }
    }
}
