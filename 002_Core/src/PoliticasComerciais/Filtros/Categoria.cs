/*
 * A filter for order items by category, where a chosen category also covers every category beneath
 * it. The constructor walks the subcategory tree through the gateway once and loads the chosen
 * categories' records, so each later evaluation is only a set lookup. Avaliar pairs the match
 * result with those records in a CategoriaAvaliada, whose Apresentar reports the chosen
 * categories' names.
 */
using Core.Categorias;
using Core.Pedidos;
using Core.Representadas;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Filtros
{
    public class Categoria: Filtro
    {
        private readonly HashSet<int> _ids;
        /// <summary>
        /// The chosen ids plus all their descendants; this set, not _ids, decides whether an item
        /// matches.
        /// </summary>
        private readonly HashSet<int> _idsIncluindoSubcategorias;
        private readonly int _representadaId;
        private readonly ICategoriaGateway _categoriaGateway;
        private readonly IEnumerable<ICategoria> _categorias;

        public Categoria(HashSet<int> ids, int representadaId, ICategoriaGateway categoriaGateway)
        {
            _representadaId = representadaId;
            _categoriaGateway = categoriaGateway;
            // A copy, so later changes to the caller's set don't reach the filter.
            _ids = new HashSet<int>(ids);
            // The recursion reads _representadaId and _categoriaGateway, so those two must be
            // assigned before this line.
            _idsIncluindoSubcategorias = new HashSet<int>(ObterCategoriasIds(ids));
            _categorias = _categoriaGateway.BuscarCategoriasPorListaDeIds(_representadaId, _ids);
        }
        public HashSet<int> Ids { get => _ids;  }

        private IEnumerable<int> ObterCategoriasIds(IEnumerable<int> categoriasIds)
        {
            var lista = categoriasIds.ToList();
            var subcategorias = _categoriaGateway.ObterSubcategoriasPorListaDeCategoriasIds(_representadaId, lista.ToList()).ToList();
            // Recurses on each level's subcategories until a level comes back empty; e.g. ids {1}
            // with children {5,6} and grandchild {9} give {1,5,6,9}.
            var subcategoriasIds = subcategorias.Any() ? ObterCategoriasIds(subcategorias.Select(subcategoria => subcategoria.ID)) : new HashSet<int>();
            return lista.Union(subcategoriasIds);
        }
        protected override bool EhSatisfeitoPor(IItemPedido item)
        {
            // An item with no category becomes 0, so it matches only if 0 is in the set.
            var categoria = item.CategoriaId.GetValueOrDefault();
            return _idsIncluindoSubcategorias.Contains(categoria);
        }

        public override FiltroAvaliado Avaliar(IItemPedido item)
        {
            return new CategoriaAvaliada(this, EhSatisfeitoPor(item), _representadaId, _idsIncluindoSubcategorias, _categorias);
        }
    }

    public class CategoriaAvaliada: FiltroAvaliado
    {
        public const string Nomes = "nomes";
        private readonly HashSet<int> _ids;
        private readonly int _representadaId;
        private IEnumerable<ICategoria> _categorias;
        public CategoriaAvaliada(Filtro filtro, bool satisfeito, int representadaId, HashSet<int> ids, IEnumerable<ICategoria> categorias) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _representadaId = representadaId;
            _categorias = categorias;
            Sugerivel = false;
        }

        public override IDictionary<string, object> Apresentar()
        {
            return new Dictionary<string, object>()
            {
                { Nomes, _categorias.Select(categoria => categoria.Nome) },
            };
        }
    }
}
