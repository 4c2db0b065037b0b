/*
 * Thrown by the minimum-price method when an item has no usable base price; the average
 * calculation catches it and leaves that item out.
 */
using System;

namespace Core.Pedidos.Rentabilidade
{
    public class PrecoBaseInexistenteParaCalculoDePercentualDeRentabilidadeMediaException : Exception
    {
        public PrecoBaseInexistenteParaCalculoDePercentualDeRentabilidadeMediaException(int itemPedidoId) : base($"Preco base inexistente para calculo de percentual de rentabilidade media, id '{itemPedidoId}'") { }
    }
}
