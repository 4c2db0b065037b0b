/*
 * Signals that an item has no non-zero minimum price, so no minimum-price percentage can be
 * computed for it.
 */
using System;

namespace Core.Pedidos.Rentabilidade
{
    public class PercentualDeRentabilidadeInexistenteException : Exception
    {
        public PercentualDeRentabilidadeInexistenteException() : base("Não foi possível determinar a rentabilidade") { }
    }
}
