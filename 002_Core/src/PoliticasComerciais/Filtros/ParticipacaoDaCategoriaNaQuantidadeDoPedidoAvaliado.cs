/*
 * Holds the outcome of evaluating the category-share-of-quantity filter. The satisfied and
 * suggestible flags go to the base class. The bounds and category IDs are kept here so Apresentar
 * can expose them as "minimo", "maximo" and "categorias".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Categorias;

namespace Core.PoliticasComerciais.Filtros
{
    public class ParticipacaoDaCategoriaNaQuantidadeDoPedidoAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";

        private readonly ParticipacaoDaCategoriaNaQuantidadeDoPedido.ObterCategoriasPorIds _obterCategoriasPorIds;

        public ParticipacaoDaCategoriaNaQuantidadeDoPedidoAvaliado(ParticipacaoDaCategoriaNaQuantidadeDoPedido filtro,
            bool satisfeito, bool sugerivel, decimal? minimo, decimal? maximo, IEnumerable<int> categoriasIds,
            ParticipacaoDaCategoriaNaQuantidadeDoPedido.ObterCategoriasPorIds obterCategoriasPorIds) : base(filtro,
            satisfeito, sugerivel)
        {
            Minimo = minimo;
            Maximo = maximo;
            Ids = categoriasIds;
            _obterCategoriasPorIds = obterCategoriasPorIds;

            // Category names are resolved only when Categorias is first read, so a result that is
            // never presented never calls the lookup. Lazy runs the delegate once, but the Select
            // projection stays deferred over what the delegate returned.
            _categorias = new Lazy<IEnumerable<string>>(() =>
                _obterCategoriasPorIds(Ids).Select(categoria => categoria.Nome));
        }

        public IEnumerable<int> Ids { get; }
        public IEnumerable<string> Categorias => _categorias.Value;
        public decimal? Minimo { get; }
        public decimal? Maximo { get; }

        private readonly Lazy<IEnumerable<string>> _categorias;

        public override IDictionary<string, dynamic> Apresentar() =>
            new Dictionary<string, dynamic>()
            {
                {"minimo", Minimo},
                {"maximo", Maximo},
                {"categorias", Categorias},
            };
    }
}
