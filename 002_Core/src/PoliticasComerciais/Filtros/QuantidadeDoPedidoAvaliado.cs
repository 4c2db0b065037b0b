/*
 * Holds the order-quantity verdict and bounds, decides suggestibility at construction, and
 * presents only the minimum and maximum.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDoPedidoAvaliado : FiltroAvaliado
    {
        readonly decimal? _minimo;
        readonly decimal? _maximo;

        public QuantidadeDoPedidoAvaliado(Filtro filtro, bool satisfeito, decimal? minimo,
                                          decimal? maximo, decimal quantidadeDoPedido) : base(filtro, satisfeito, false)
        {
            _minimo = minimo;
            _maximo = maximo;
            // A null minimum makes the lifted comparison false, so only a shortfall below a set
            // minimum is suggestible.
            Sugerivel = !satisfeito && _minimo > quantidadeDoPedido;
        }

        public override IDictionary<string, object> Apresentar() => new Dictionary<string, object>
        {
            { "minimo", _minimo },
            { "maximo", _maximo }
        };
    }
}
