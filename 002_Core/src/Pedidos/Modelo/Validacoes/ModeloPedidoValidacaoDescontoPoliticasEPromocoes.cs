/*
 * Finds the policy and promotion discounts whose applied value goes beyond their allowed maximum.
 * The two-list overload merges both inputs and delegates to the single-list overload. That
 * overload checks each discount through the decimal overload and returns the failures, which is an
 * empty list when all of them pass.
 */
using Core.Pedidos.Modelo.ItemPedido;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Validacao;

namespace Core.Pedidos.Modelo.Validacoes
{
    public class ModeloPedidoValidacaoDescontoPoliticasEPromocoes
    {
        public IEnumerable<Desconto> Validar(IEnumerable<Desconto> politicas, IEnumerable<Desconto> promocoes)
        {
            // Union drops duplicates, so a discount present in both lists is checked and returned
            // once.
            return Validar(politicas.Union(promocoes));
        }

        public IEnumerable<Desconto> Validar(IEnumerable<Desconto> politicasEPromocoes)
        {
            var listaDeDescontosInvalidos = new List<Desconto>();

            foreach (var politicaEPromocao in politicasEPromocoes)
            {
                if (Validar(politicaEPromocao.DescontoMaximo, politicaEPromocao.DescontoAplicado) == false)
                    listaDeDescontosInvalidos.Add(politicaEPromocao);
            }

            return listaDeDescontosInvalidos;
        }

        public bool Validar(decimal descontoMaximo, decimal descontoAplicado)
        {
            var validacao = new ValidacaoDecimal() { ValorMaximo = descontoMaximo };

            // ValidacaoDecimal reports a failure as a non-null result, and the applied value
            // reaches it as text formatted in the current culture.
            return validacao.Validar(descontoAplicado.ToString()) == null;
        }
    }
}
