/*
 * Holds a product-quantity verdict and, once DefinirSugestao runs, the quantity of the current
 * item that would bring the product up to its minimum, rounded up to the product's multiple. The
 * suggested quantity stays 0 until DefinirSugestao is called, and it is presented with the bounds
 * under fixed keys.
 */
using Core.Pedidos;
using System;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class QuantidadeDoProdutoAvaliado : FiltroAvaliado
    {
        public const string Minimo = "minimo";
        public const string Maximo = "maximo";
        public const string QuantidadeSugerivelChave = "quantidadeSugerivel";

        readonly decimal? _minimo;
        readonly decimal? _maximo;
        readonly decimal _quantidadeTotalDoProdutoNoPedido;

        decimal _quantidadeSugerivel;

        public QuantidadeDoProdutoAvaliado(Filtro filtro, bool satisfeito, decimal? minimo, decimal? maximo,
                                           decimal quantidadeTotalDoProdutoNoPedido) : base(filtro, satisfeito, false)
        {
            _minimo = minimo;
            _maximo = maximo;
            _quantidadeTotalDoProdutoNoPedido = quantidadeTotalDoProdutoNoPedido;
            _quantidadeSugerivel = 0;
        }

        public decimal? QuantidadeSugerivel => _quantidadeSugerivel;

        public override void DefinirSugestao(IItemPedido item)
        {
            // The result is suggestible only on a failed check with a set minimum above the total;
            // a null minimum or an excess over the maximum gives false.
            Sugerivel = !Satisfeito && _minimo > _quantidadeTotalDoProdutoNoPedido;
            _quantidadeSugerivel = CalcularQuantidadeSugerivel(item);
        }

        decimal CalcularQuantidadeSugerivel(IItemPedido item)
        {
            if (!Sugerivel)
                return 0;

            // Removes this item's own quantity, so the suggestion replaces it rather than adding
            // to it. For example, minimum 10, total 6, item 4 and multiple 3 give a rest of 2 and
            // a need of 8; the ceiling of 8/3 is 3, so the result is 9.
            var sumarioDeQuantidade = _quantidadeTotalDoProdutoNoPedido - item.Quantidade;
            var quantidadeCalculada = _minimo.GetValueOrDefault() - sumarioDeQuantidade;

            var multiplo = ObterMultiploDoProduto(item);

            return Convert.ToInt32(Math.Ceiling(quantidadeCalculada / multiplo)) * multiplo;
        }

        /// <summary>
        /// Falls back to a multiple of 1 when the item has no product.
        /// </summary>
        static decimal ObterMultiploDoProduto(IItemPedido item) => item.Produto?.Multiplo ?? 1;

        public override IDictionary<string, object> Apresentar() => new Dictionary<string, object>
        {
            { Minimo, _minimo },
            { Maximo, _maximo  },
            { QuantidadeSugerivelChave,  _quantidadeSugerivel }
        };

        public override void DefinirSugestao(Pedidos.Modelo.ItemPedido.ModeloItemPedido item)
        {
            Sugerivel = !Satisfeito && _minimo > _quantidadeTotalDoProdutoNoPedido;
            _quantidadeSugerivel = CalcularQuantidadeSugerivel(item);
        }

        decimal CalcularQuantidadeSugerivel(Pedidos.Modelo.ItemPedido.ModeloItemPedido item)
        {
            if (!Sugerivel)
                return 0;

            // Same calculation as the IItemPedido overload, but the item's share is
            // QuantidadeCalculada instead of Quantidade.
            var sumarioDeQuantidade = _quantidadeTotalDoProdutoNoPedido - item.QuantidadeCalculada;
            var quantidadeCalculada = _minimo.GetValueOrDefault() - sumarioDeQuantidade;

            var multiplo = ObterMultiploDoProduto(item);

            return Convert.ToInt32(Math.Ceiling(quantidadeCalculada / multiplo)) * multiplo;
        }

        static decimal ObterMultiploDoProduto(Pedidos.Modelo.ItemPedido.ModeloItemPedido item) => item.Produto?.Multiplo ?? 1;
    }
}
