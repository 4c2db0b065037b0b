/*
 * Restricts categories to those a client is linked to, where a link on a category also covers all
 * of its descendants. Links are indexed by category ID. For each category, the path to the root
 * from ObterCaminhoAteCategoria is checked against that index.
 */
using System.Collections.Generic;
using System.Linq;

namespace Core.Categorias
{
    public class ObterCategoriasConsiderandoPermissoesDoCliente
    {
        /// <summary>
        /// Keyed by CategoriaID, so when two links point to the same category the last one is kept.
        /// </summary>
        private readonly Dictionary<int, ICategoriaCliente> _vinculosDoCliente = new Dictionary<int, ICategoriaCliente>();
        private readonly IEnumerable<ICategoria> todasAsCategorias;

        public ObterCategoriasConsiderandoPermissoesDoCliente(IEnumerable<ICategoria> todasAsCategorias, IEnumerable<ICategoriaCliente> vinculosDoCliente)
        {
            this.todasAsCategorias = todasAsCategorias;
            foreach (var v in vinculosDoCliente)
            {
                _vinculosDoCliente[v.CategoriaID] = v;
            }
        }

        public IEnumerable<ICategoria> Executar(int clienteID, int representadaID)
        {
            // With no links there is no restriction, and the input sequence is returned as given.
            if (!_vinculosDoCliente.Any()) return todasAsCategorias;

            var obterCaminhoAteCategoria = new ObterCaminhoAteCategoria(todasAsCategorias);
            var categoriasFiltradas = new List<ICategoria>();
            foreach (var c in todasAsCategorias)
            {
                // Example: with a link on 2, where 3 is under 2 and 2 is under 1, categories 2 and
                // 3 are kept but 1 is not.
                var caminho = obterCaminhoAteCategoria.Executar(c.ID);
                bool algumaCategoriaDoCaminhoEstaPresenteNoVinculoDoCliente = caminho.Any(categoriaDoCaminho =>
                    _vinculosDoCliente.ContainsKey(categoriaDoCaminho.ID));

                if (algumaCategoriaDoCaminhoEstaPresenteNoVinculoDoCliente)
                    categoriasFiltradas.Add(c);
            }

            return categoriasFiltradas;
        }
    }
}
