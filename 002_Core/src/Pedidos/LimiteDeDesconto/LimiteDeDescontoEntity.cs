/*
 * Holds a discount-percentage ceiling and an exception with no message.
 */
using System;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class LimiteDeDescontoEntity
    {
        private readonly decimal limiteDeDesconto;

        public LimiteDeDescontoEntity(decimal limiteDeDesconto)
        {
            this.limiteDeDesconto = limiteDeDesconto;
        }

        /// <summary>
        /// Strictly greater than: with limit 10, a discount of 10 passes and 10.01 exceeds.
        /// </summary>
        public bool SuperouLimiteDeDesconto(decimal percentualDeDesconto)
        {
            return percentualDeDesconto > limiteDeDesconto;
        }
    }

    public class NaoDeveValidarLimiteDeDescontoException : Exception
    {
        public NaoDeveValidarLimiteDeDescontoException() { }
    }
}
