/*
 * Holds the two permission flags that the discount and increase editing screen reads for one
 * order. Each flag stays false until its Verificar method is awaited. Both checks use the order's
 * represented company together with the session's employee and company.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Pedidos.LimiteDeDesconto;


namespace Core.Pedidos.DescontosEAcrescimosEmLote
{
   public class EdicaoDeDescontosEAcrescimosDoPedidoViewModel
    {
        private readonly Pedido _pedido;
        public bool VendedorPodeEditarDescontos { get; private set; }
        public bool VendedorPodeEditarAcrescimos { get; private set; }
        
        public EdicaoDeDescontosEAcrescimosDoPedidoViewModel(Pedido pedido)
        {
            _pedido = pedido;
        }

        public async Task VerificarSeVendedorPodeEditarAcrescimo()
        {
            VendedorPodeEditarAcrescimos = await VendedorPodeDarAcrescimoAsync();
        }

        private async Task<bool> VendedorPodeDarAcrescimoAsync()
        {
            // The factory gets the represented company, the employee and the company, and the use
            // case decides the answer asynchronously.
            return await PermiteAdicionarAcrescimoUsecaseFactory.Make(_pedido.RepresentadaID,
                    Sessao.sessao.ColaboradorId, Sessao.sessao.EmpresaLogada.ID)
                .ExecutarAsync();
        }

        public async Task VerificarSeVendedorPodeEditarDescontos()
        {
            VendedorPodeEditarDescontos = await VendedorPodeDarDescontoAsync();
        }

        private async Task<bool> VendedorPodeDarDescontoAsync()
        {
            var permiteDizerDescontoZerado = await VerificarLimiteDeDescontoZeradoUsecaseFactory
                    .Make(Sessao.sessao.EmpresaLogada.ID)
                    .ExecutarAsync(_pedido.RepresentadaID, Sessao.sessao.ColaboradorId);
            // The flag is the negation of the zero-limit check: when that use case returns true,
            // the seller may not edit discounts.
            return !permiteDizerDescontoZerado;
        }
    }
}
