/*
 * Pairs an ordering value with a set of discounts, exposing them as a read-only list that is empty
 * when the array is null.
 */
using System;
using System.Collections.Generic;

namespace Core.Pedidos.Modelo.ItemPedido
{
    public readonly struct ModeloPolitica
    {
        public readonly int Ordem;
        public readonly Desconto[] _regras;

        /// <summary>
        /// Each access wraps the current array in a new read-only view; a null array becomes an
        /// empty list rather than throwing.
        /// </summary>
        public IReadOnlyList<Desconto>  Regras => Array.AsReadOnly(_regras ?? Array.Empty<Desconto>());

        public ModeloPolitica(int ordem, Desconto[] regras)
        {
            Ordem = ordem;
            _regras = regras;
        }
    }
}
