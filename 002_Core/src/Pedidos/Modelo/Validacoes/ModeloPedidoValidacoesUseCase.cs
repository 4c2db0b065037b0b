/*
 * Runs a chosen subset of the order validations in a fixed order: payment condition, flex balance,
 * seller discounts and surcharges, then poor profitability. It returns the message of the first
 * failure, or success with an empty message. The original order given to the constructor is the
 * baseline for the flex check, and the collaborator ID comes from the current session. Each
 * Executar call uses a new ModeloPedidoValidacao, so stored findings never carry over between
 * runs.
 */
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Core.Pedidos.LimiteDeDesconto;
using Core.Pedidos.Rentabilidade;
using Core.SaldoFlex.Usecases;
using System;
using System.Linq;

namespace Core.Pedidos.Modelo.Validacoes
{
    public class ModeloPedidoValidacoesUseCase
    {
        /// <summary>
        /// Lists all four validations for batch discount application; passing it to Executar runs
        /// every check.
        /// </summary>
        public static ModeloPedidoValidacoesEnum[] ValidacoesDescontoEmLote = 
        {
            ModeloPedidoValidacoesEnum.CondicaoDePagamento,
            ModeloPedidoValidacoesEnum.SaldoFlex,
            ModeloPedidoValidacoesEnum.DescontosAcrescimosDoVendedor,
            ModeloPedidoValidacoesEnum.BloqueioDeRentabilidadeRuim
        };

        readonly ModeloPedido _pedidoOriginal;

        public ModeloPedidoValidacoesUseCase(ModeloPedido pedidoOriginal)
        {
            _pedidoOriginal = pedidoOriginal;
        }

        public (bool, string) Executar(ModeloPedidoValidacoesEnum[] valicacoes, ModeloPedido pedido)
        {
            // Discount limits follow the session's collaborator, while the flex check uses the
            // order's CriadorId.
            int colaboradorId       = Sessao.sessao.ColaboradorId;
            var modeloPedidoValidacao = ModeloPedidoValidacaoFactory.Make();

            // The array only selects which checks run; the code below fixes their order, whatever
            // the order of the array.
            if (valicacoes.Contains(ModeloPedidoValidacoesEnum.CondicaoDePagamento))
            {
                var tuple = modeloPedidoValidacao.ValidarCondicaoDePagamento(pedido);
                if (tuple.Item1 == false) return (false, tuple.Item2);
            }
            
            if (valicacoes.Contains(ModeloPedidoValidacoesEnum.SaldoFlex))
            {
                var tuple = modeloPedidoValidacao.ValidarSaldoFlex(pedido, _pedidoOriginal);
                if (tuple.Item1 == false) return (false, tuple.Item2);
            }

            if (valicacoes.Contains(ModeloPedidoValidacoesEnum.DescontosAcrescimosDoVendedor))
            {
                var tuple = modeloPedidoValidacao.ValidarDescontoVendedor(pedido, colaboradorId);
                if (tuple.Item1 == false) return (false, tuple.Item2);
            }

            if (valicacoes.Contains(ModeloPedidoValidacoesEnum.BloqueioDeRentabilidadeRuim))
            {
                var tuple = modeloPedidoValidacao.ValidarBloqueioDeRentabilidadeRuim(pedido);
                if (tuple.Item1 == false) return (false, tuple.Item2);
            }

            return (true, String.Empty);
        }
    }
}
