/*
 * Result of evaluating the category-share-of-value filter. The base class keeps the flags, and
 * this class keeps the bounds and IDs that Apresentar exposes as "minimo", "maximo" and
 * "categorias".
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.Categorias;

namespace Core.PoliticasComerciais.Filtros
{
    public class ParticipacaoDaCategoriaNoValorDoPedidoAvaliado : FiltroAvaliado
    {
        public const string Nomes = "nomes";

        private readonly ParticipacaoDaCategoriaNoValorDoPedido.ObterCategoriasPorIds _obterCategoriasPorIds;
        private readonly Lazy<IEnumerable<string>> _categorias;

        public ParticipacaoDaCategoriaNoValorDoPedidoAvaliado(ParticipacaoDaCategoriaNoValorDoPedido filtro, bool satisfeito, bool sugerivel,
            decimal? minimo, decimal? maximo, IEnumerable<int> categoriasIds,
            ParticipacaoDaCategoriaNoValorDoPedido.ObterCategoriasPorIds obterCategoriasPorIds) : base(filtro, satisfeito, sugerivel)
        {
            Minimo = minimo;
            Maximo = maximo;
            Ids = categoriasIds;
            _obterCategoriasPorIds = obterCategoriasPorIds;

            // The category-name lookup waits until Categorias is first read, and Lazy then runs it
            // once. The Select over its result is deferred, so names are projected on each
            // enumeration.
            _categorias = new Lazy<IEnumerable<string>>(() =>
                _obterCategoriasPorIds(Ids).Select(categoria => categoria.Nome));
        }
        
        public IEnumerable<int> Ids { get; }
        public IEnumerable<string> Categorias => _categorias.Value;
        public decimal? Minimo { get; }
        public decimal? Maximo { get; }
        
        public override IDictionary<string, dynamic> Apresentar() =>
            new Dictionary<string, dynamic>()
            {
                {"minimo", Minimo},
                {"maximo", Maximo},
                {"categorias", Categorias},
            };
    }
}
