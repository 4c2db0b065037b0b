/*
 * Records the result of a product-total filter check. When shown, it exposes "minimo" and
 * "maximo". It is suggestible only when the check failed and a minimum above the product total
 * exists.
 */
using Core.Pedidos;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class ValorTotalEmProdutosAvaliado : FiltroAvaliado
    {
        private readonly decimal? _minimo;
        private readonly decimal? _maximo;
        private readonly decimal _valorTotalEmProdutos;

        public ValorTotalEmProdutosAvaliado(Filtro filtro, bool satisfeito, decimal? minimo, decimal? maximo, decimal valorTotalEmProdutos)
            : base(filtro, satisfeito, false)
        {
            _minimo = minimo;
            _maximo = maximo;
            _valorTotalEmProdutos = valorTotalEmProdutos;
        }

        public override void DefinirSugestao(IItemPedido item)
        {
            // The lifted comparison with a null _minimo is false, so failing only the maximum
            // never produces a suggestion. Example: minimo 150 and a total of 120 gives true.
            Sugerivel = !Satisfeito && _minimo > _valorTotalEmProdutos;
        }

        public override IDictionary<string, object> Apresentar()
        {
            return new Dictionary<string, object> { { "minimo", _minimo }, { "maximo", _maximo } };
        }

        /// <summary>
        /// Same suggestion rule, applied to the model item overload.
        /// </summary>
        public override void DefinirSugestao(Core.Pedidos.Modelo.ItemPedido.ModeloItemPedido item)
        {
            Sugerivel = !Satisfeito && _minimo > _valorTotalEmProdutos;
        }
    }
}
