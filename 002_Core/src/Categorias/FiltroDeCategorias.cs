/*
 * Gives the two tuple items readable names: a FiltroCategoria mode and a list of category IDs.
 * Empty builds a new instance on each access, with mode Todas and no IDs.
 */
using System;
using System.Collections.Generic;
using System.Linq.Expressions;

namespace Core.Categorias
{
    public class FiltroDeCategorias : Tuple<FiltroCategoria, IEnumerable<int>>
    {
        public FiltroDeCategorias(FiltroCategoria filtro, IEnumerable<int> categorias) : base(filtro, categorias) { }

        public FiltroCategoria Filtro => Item1;
        public IEnumerable<int> Categorias => Item2;

        public static FiltroDeCategorias Empty => new FiltroDeCategorias(FiltroCategoria.Todas, new List<int>());
    }
}
