/*
 * Raised by MediaPercentualDeRentabilidade when the summed net or base total is zero; the
 * order-level usecase turns it into Indefinida.
 */
using System;

namespace Core.Pedidos.Rentabilidade
{
    public class PercentualDeRentabilidadeMediaInexistenteException : Exception
    {
        public PercentualDeRentabilidadeMediaInexistenteException() 
            : base("Nao foi possivel calcular o percentual de rentabilidade media dos itens")
        { }
    }
}
