/*
 * Assembles the use case that recalculates an order's discount policies for one company. It
 * combines an order preparer, a discount calculator and a profitability use case, and empresaId
 * drives both the ST rate calculation inside the calculator and the profitability use case.
 */
using Core.Pedidos.Rentabilidade;
using Core.Impostos;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Usecases;

namespace Core.PoliticasComerciais.Factories
{
    public class AtualizarPoliticasDeDescontoDoPedidoFactory
    {
        public static AtualizarPoliticasDeDescontoDoPedido Make(int empresaId)
        {
            // The ST rate use case is built first because the calculator takes it in its
            // constructor; the arguments below are positional, so their order must match that
            // constructor.
            CalcularAliquotaDeSTUsecase calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(empresaId);
            return new AtualizarPoliticasDeDescontoDoPedido
                (
                    new PrepararPedidoParaACalculadoraDeDescontos(),
                    new CalculadoraDeDesconto(calcularAliquotaDeSTUsecase),
                    DeterminarRentabilidadeDoPedidoUsecaseFactory.Make(empresaId)
                );
        }
    }
}
