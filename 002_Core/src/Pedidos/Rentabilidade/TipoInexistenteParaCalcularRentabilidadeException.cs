/*
 * Raised by RentabilidadeFactoryMethod when the configuration type is neither minimum-price nor
 * discount.
 */
using System;

namespace Core.Pedidos.Rentabilidade
{
    public class TipoInexistenteParaCalcularRentabilidadeException : Exception
    {
        public TipoInexistenteParaCalcularRentabilidadeException() : base("Nao foi possivel calcular o percentual de rentabilidade do item") { }
    }
}
