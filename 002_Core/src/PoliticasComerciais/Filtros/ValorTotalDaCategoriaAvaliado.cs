/*
 * Records the result of a category-total filter check. Its bounds and IDs are read from the filter
 * it wraps, so the constructor's filtro must be a ValorTotalDaCategoria for those properties to
 * cast.
 */
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class ValorTotalDaCategoriaAvaliado : FiltroAvaliado
    {
        private readonly IEnumerable<string> _categorias;
        private IEnumerable<int> Ids => ((ValorTotalDaCategoria)this.Filtro).Ids;
        public IEnumerable<string> Categorias => _categorias;
        public decimal? Minimo => ((ValorTotalDaCategoria)this.Filtro).Minimo;
        public decimal? Maximo => ((ValorTotalDaCategoria)this.Filtro).Maximo;
        public ValorTotalDaCategoriaAvaliado(ValorTotalDaCategoria filtro, bool satisfeito, decimal valorDaCategoria, IEnumerable<string> categorias) : base(filtro, satisfeito, false)
        {
            _categorias = categorias;
            // Decided once, here: with Minimo 500 and a category value of 300, a failed check is
            // suggestible; with Minimo null the lifted comparison is false, so it is not.
            Sugerivel = !satisfeito && filtro.Minimo > valorDaCategoria;
        }
    }
}
