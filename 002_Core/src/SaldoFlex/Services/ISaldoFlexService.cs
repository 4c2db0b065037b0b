/*
 * Service contract building view states for flex-balance detail dialogs. Orders need only the
 * total, while quotes also take company, representada and collaborator ids.
 */
using Core.Colaboradores;
using Core.SaldoFlex.UI;

namespace Core.SaldoFlex.Services
{
    public interface ISaldoFlexService
    {
        DialogDetalhesSaldoFlexPedidoViewState ObterViewStateDetalhesSaldoFlexPedido(decimal totalSaldoFlex);

        DialogDetalhesSaldoFlexOrcamentoViewState ObterViewStateDetalhesSaldoFlexOrcamento(int empresaId, int representadaId, int colaboradorId, decimal totalSaldoFlex);
    }
}
