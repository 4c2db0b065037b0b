/*
 * Builds the use case that produces policy suggestions, in a synchronous and an asynchronous form.
 * Both forms share one path: the session's company builds the ST rate use case, the calculator
 * wraps it, and the calculator joins a new order preparer in the result. MakeAsync only moves Make
 * onto AppTask.Run and returns its task.
 */
using Core.PoliticasComerciais.Usecases;
using Core.PoliticasComerciais.Filtros;
using Core.Representadas;
using Core.Infraestrutura.Threading.Tasks;
using System.Threading.Tasks;
using Core.Impostos;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Gateway;

namespace Core.PoliticasComerciais.Factories
{
    public static class ObterSugestoesDePoliticaFactory
    {
        public static ObterSugestoesDePolitica Make(IPoliticaDeDescontosGateway gateway)
        {
            // Each call reads the session company and builds a new ST rate use case, so no
            // calculator state is shared between results.
            var calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var prepararPedidoParaACalculadoraDeDescontos = new PrepararPedidoParaACalculadoraDeDescontos();
            var calculadoraDeDesconto = new CalculadoraDeDesconto(calcularAliquotaDeSTUsecase);

            return new ObterSugestoesDePolitica(prepararPedidoParaACalculadoraDeDescontos, calculadoraDeDesconto);
        }

        /// <summary>
        /// Any exception from Make, such as a missing session company, surfaces through the
        /// returned task rather than at this call.
        /// </summary>
        public static Task<ObterSugestoesDePolitica> MakeAsync(IPoliticaDeDescontosGateway gateway)
        {
            return AppTask.Run(() => Make(gateway));
        }
    }
}
