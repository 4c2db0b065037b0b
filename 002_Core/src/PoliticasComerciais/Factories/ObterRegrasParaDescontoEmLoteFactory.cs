/*
 * Builds the use case that gathers the rules for batch discounts. It pairs a new order preparer
 * with a discount calculator whose ST rate use case is built for the session's logged-in company.
 */
using Core.PoliticasComerciais.Usecases;
using Core.Representadas;
using Core.Impostos;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.DescontosEmLote;

namespace Core.PoliticasComerciais.Factories
{
    public class ObterRegrasParaDescontoEmLoteFactory
    {
        public static ObterRegrasParaDescontoEmLoteUseCase Make()
        {
            // The company ID comes from the session, so this factory depends on a logged-in
            // company being present.
            var calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var gerarContextoDoPedido = new PrepararPedidoParaACalculadoraDeDescontos();
            var calculadoraDeDesconto = new CalculadoraDeDesconto(calcularAliquotaDeSTUsecase);
            return new ObterRegrasParaDescontoEmLoteUseCase(gerarContextoDoPedido, calculadoraDeDesconto);
        }
    }
}
