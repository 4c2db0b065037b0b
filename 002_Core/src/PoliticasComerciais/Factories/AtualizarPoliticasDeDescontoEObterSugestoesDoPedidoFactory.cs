/*
 * Assembles the use case that recalculates an order's discount policies and also obtains
 * suggestions, for one company. The wiring matches the plain update factory: a new order preparer,
 * a calculator holding the ST rate use case, and a profitability use case for the same empresaId.
 */
using Core.Pedidos.Rentabilidade;
using Core.Impostos;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Usecases;

namespace Core.PoliticasComerciais.Factories
{
    public class AtualizarPoliticasDeDescontoEObterSugestoesDoPedidoFactory
    {
        public static AtualizarPoliticasDeDescontoEObterSugestoesDoPedido Make(int empresaId)
        {
            // One ST rate use case per call, built for empresaId and handed only to the
            // calculator.
            CalcularAliquotaDeSTUsecase calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(empresaId);
            return new AtualizarPoliticasDeDescontoEObterSugestoesDoPedido
            (
                new PrepararPedidoParaACalculadoraDeDescontos(),
                new CalculadoraDeDesconto(calcularAliquotaDeSTUsecase),
                DeterminarRentabilidadeDoPedidoUsecaseFactory.Make(empresaId)
            );
        }
    }
}
