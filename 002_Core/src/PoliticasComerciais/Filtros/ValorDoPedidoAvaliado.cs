/*
 * Records the result of an order-total filter check. When shown, it exposes the bounds under
 * "minimo" and "maximo". It marks itself suggestible only when the check failed because the total
 * is below the minimum.
 */
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class ValorDoPedidoAvaliado : FiltroAvaliado
    {
        private readonly decimal? _minimo;
        private readonly decimal? _maximo;
        private readonly decimal _totalDoPedido;

        public ValorDoPedidoAvaliado(Filtro filtro, bool satisfeito, decimal? minimo, decimal? maximo, decimal totalDoPedido)
            : base(filtro, satisfeito, false)
        {
            _minimo = minimo;
            _maximo = maximo;
            _totalDoPedido = totalDoPedido;
        }

        public override void DefinirSugestao(IItemPedido item)
        {
            // The comparison with a null _minimo is false, so a failure with no minimum, such as
            // going over the maximum, is never suggestible. Example: minimo 300 and total 250
            // gives true.
            Sugerivel = !Satisfeito && _minimo > _totalDoPedido;
        }

        public override IDictionary<string, object> Apresentar()
        {
            return new Dictionary<string, object> { { "minimo", _minimo }, { "maximo", _maximo } };
        }

        /// <summary>
        /// Same rule as the IItemPedido overload, applied to the model item type.
        /// </summary>
        public override void DefinirSugestao(Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido item)
        {
            Sugerivel = !Satisfeito && _minimo > _totalDoPedido;
        }
    }
}
