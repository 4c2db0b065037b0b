/*
 * Exception that carries a payment condition's name and minimum order value and builds its message
 * from them.
 */
using Core.Infraestrutura.Utils;
using System;

namespace Core.CondicoesDePagamento
{
    public class TotalDoPedidoMenorQueValorMinimoDaCondicaoDePagamentoException : Exception
    {
        public decimal ValorMinimo { get; }
        public string NomeDaCondicaoDePagamento { get; }

        public TotalDoPedidoMenorQueValorMinimoDaCondicaoDePagamentoException(decimal valorMinimo, string nomeDaCondicaoDePagamento)
        {
            ValorMinimo = valorMinimo;
            NomeDaCondicaoDePagamento = nomeDaCondicaoDePagamento;
        }

        /// <summary>
        /// Computed on each read from the two properties, since the constructor passes no message
        /// to the base Exception. The minimum is formatted with Formatacao.Monetario.
        /// </summary>
        public override string Message
        {
            get
            {
                var valorMinimoFormatado = Formatacao.Monetario(ValorMinimo, 2, "0");
                return $"Não é possível realizar esta operação porque o valor mínimo do pedido para a condição de pagamento {NomeDaCondicaoDePagamento} é {valorMinimoFormatado}";
            }
        }
    }
}
