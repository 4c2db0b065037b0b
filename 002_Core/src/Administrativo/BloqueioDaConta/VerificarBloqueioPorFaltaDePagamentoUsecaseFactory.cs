/*
 * Wires the block-check use case to the web-service gateway over the given request; the
 * administrator flag only chooses the blocked message.
 */
using Core.Infraestrutura.Requisicoes;

namespace Core.Administrativo.BloqueioDaConta
{
    public static class VerificarBloqueioPorFaltaDePagamentoUsecaseFactory
    {
        public static VerificarBloqueioPorFaltaDePagamentoUsecase Make(RequisicaoFlurl request, bool isAdministrador)
        {
            var gateway = new VerificarBloqueioGatewayWebService(request);
            return new VerificarBloqueioPorFaltaDePagamentoUsecase(gateway, isAdministrador);
        }
    }
}
