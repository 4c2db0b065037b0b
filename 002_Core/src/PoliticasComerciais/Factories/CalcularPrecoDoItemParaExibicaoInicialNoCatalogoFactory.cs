/*
 * Builds the price calculation used when an item is first shown in the catalogue. The company
 * comes from the current session, not from a parameter, so Sessao.sessao.EmpresaLogada must be set
 * before Make is called. The chain is: an ST rate use case feeds a discount calculator, which
 * joins an order preparer in the new-item discount use case, and only that use case's update
 * method reaches the result.
 */
using Core.PoliticasComerciais.Usecases;
using Core.Impostos;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.PoliticasComerciais.Gateway;
using static Core.PoliticasComerciais.Usecases.CalcularPrecoDoItemParaExibicaoInicialNoCatalogo;

namespace Core.PoliticasComerciais.Factories
{
    public static class CalcularPrecoDoItemParaExibicaoInicialNoCatalogoFactory
    {
        public static CalcularPrecoDoItemParaExibicaoInicialNoCatalogo Make(IPoliticaDeDescontosGateway gateway)
        {
            // Reads the logged-in company's ID here, so a missing session company fails at this
            // point, before any object is built.
            var calcularAliquotaDeSTUsecase = CalcularAliquotaDeSTUsecaseFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            var gerarContextoDoPedido = new PrepararPedidoParaACalculadoraDeDescontos();
            var calculadoraDeDesconto = new CalculadoraDeDesconto(calcularAliquotaDeSTUsecase);
            var obterDescontosDePoliticaDoNovoPedido = new ObterDescontosDePoliticaDoNovoItemDoPedido(gerarContextoDoPedido, calculadoraDeDesconto);       
            // A method group is passed as the delegate, so the returned object keeps
            // obterDescontosDePoliticaDoNovoPedido and its calculator reachable for as long as it
            // lives.
            return new CalcularPrecoDoItemParaExibicaoInicialNoCatalogo(calcularPoliticasDoItemPedidoDelegate: obterDescontosDePoliticaDoNovoPedido.ExecutarObterItemPedidoAtualizado);
        }
    }
}
