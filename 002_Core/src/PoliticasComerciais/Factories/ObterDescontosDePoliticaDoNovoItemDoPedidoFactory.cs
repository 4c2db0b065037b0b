/*
 * Builds the discount use case for a new order item. It takes the company from the session, builds
 * the ST rate use case for it, and passes an order preparer plus a calculator holding that ST use
 * case into the result.
 */
using Core.Impostos;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Gateway;
using Core.PoliticasComerciais.Usecases;

namespace Core.PoliticasComerciais.Factories
{
    public static class ObterDescontosDePoliticaDoNovoItemDoPedidoFactory
    {
        public static ObterDescontosDePoliticaDoNovoItemDoPedido Make(IPoliticaDeDescontosGateway gateway)
        {
            // Sessao.sessao.EmpresaLogada must be set before this call, because its ID chooses the
            // ST rate rules the calculator will apply.
            var calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var gerarContextoDoPedido = new PrepararPedidoParaACalculadoraDeDescontos();
            var calculadoraDeDesconto = new CalculadoraDeDesconto(calcularAliquotaDeSTUsecase);

            return new ObterDescontosDePoliticaDoNovoItemDoPedido(gerarContextoDoPedido, calculadoraDeDesconto);
        }
    }
}
