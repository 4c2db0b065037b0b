/*
 * Carries the result of the category-share-of-gross-weight filter. The flags go to FiltroAvaliado,
 * and minimo, maximo and the category names are offered through Apresentar.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Categorias;

namespace Core.PoliticasComerciais.Filtros
{
    public class ParticipacaoDaCategoriaNoPesoBrutoAvaliado : FiltroAvaliado
    {
        private readonly ParticipacaoDaCategoriaNoPesoBrutoDoPedido.ObterCategoriasPorIds _obterCategoriasPorIds;

        public ParticipacaoDaCategoriaNoPesoBrutoAvaliado(ParticipacaoDaCategoriaNoPesoBrutoDoPedido filtro,
            bool satisfeito, bool sugerivel, decimal? minimo, decimal? maximo, IEnumerable<int> categoriasIds,
            ParticipacaoDaCategoriaNoPesoBrutoDoPedido.ObterCategoriasPorIds obterCategoriasPorIds) : base(filtro,
            satisfeito, sugerivel)
        {
            Minimo = minimo;
            Maximo = maximo;
            Ids = categoriasIds;
            _obterCategoriasPorIds = obterCategoriasPorIds;
            // Names are fetched through the delegate on the first read of Categorias, not at
            // construction, so building results costs no category lookup. The Select projection is
            // deferred and runs each time the sequence is enumerated.
            _categorias = new Lazy<IEnumerable<string>>(() =>
                _obterCategoriasPorIds(Ids).Select(categoria => categoria.Nome));
        }

        public IEnumerable<int> Ids { get; }
        public IEnumerable<string> Categorias => _categorias.Value;
        public decimal? Minimo { get; }
        public decimal? Maximo { get; }

        private readonly Lazy<IEnumerable<string>> _categorias;

        public override IDictionary<string, dynamic> Apresentar() =>
            new Dictionary<string, dynamic>
            {
                {"minimo", Minimo},
                {"maximo", Maximo},
                {"categorias", Categorias},
            };
    }
}
