/*
 * Finds discounts whose applied value fails a ValidacaoDecimal check bounded by their own maximum.
 * The overloads chain from two lists, to one list, to one discount, to a pair of numbers, and an
 * empty result means every discount passed.
 */
using Core.Infraestrutura.Validacao;
using Core.PoliticasComerciais.DescontosEmLote;
using System.Collections.Generic;
using System.Linq;

namespace Core.PoliticasComerciais.Usecases
{
    public class ValidarDescontoMaximoUsecase
    {
        public IEnumerable<IRegraItemPedidoConsolidada> Executar(IEnumerable<IRegraItemPedidoConsolidada> politicas, IEnumerable<IRegraItemPedidoConsolidada> promocoes)
        {
            // Union drops duplicates, so the same rule in both lists is checked and reported once.
            return Executar(politicas.Union(promocoes));
        }
        public IEnumerable<IRegraItemPedidoConsolidada> Executar(IEnumerable<IRegraItemPedidoConsolidada> politicasEPromocoes)
        {
            var listaDescontosInvalidos = new List<IRegraItemPedidoConsolidada>();
            foreach (var desconto in politicasEPromocoes)
            {
                if(!Executar(desconto))
                {
                    listaDescontosInvalidos.Add(desconto);
                }
            }
            return listaDescontosInvalidos;
        }

        public bool Executar(IRegraItemPedidoConsolidada desconto)
        {
            return Executar(descontoMaximo: desconto.DescontoMaximo, descontoAplicado: desconto.DescontoAplicado);
        }

        public bool Executar(decimal descontoMaximo, decimal descontoAplicado)
        {
            var validacaoDecimal = new ValidacaoDecimal()
            {
                ValorMaximo = descontoMaximo
            };
            // Passing means Validar returned null; the applied value goes in as its ToString text.
            return validacaoDecimal.Validar(descontoAplicado.ToString()) == null;
        }
    }
}
