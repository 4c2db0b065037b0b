/*
 * Converts each invoice item of a page into a NotaFiscalModel, in the same order, adding display
 * strings and asking the local order gateway whether the linked order is synchronized.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.NotasFiscais.Responses;
using Core.Infraestrutura.Utils;
using Core.Pedidos;

namespace Core.Clientes.NotasFiscais
{
    public static class NotaFiscalMapper
    {
        public static List<NotaFiscalModel> Map(ModeloNotaFiscal modeloNotaFiscal, IPedidoGateway pedidoGateway)
        {
            return modeloNotaFiscal.NotasFiscais
                .Select(nota => ObterNotaFiscal(nota, pedidoGateway))
                .ToList();
        }

        private static NotaFiscalModel ObterNotaFiscal(NotaFiscalItemResponse nota, IPedidoGateway pedidoGateway)
        {
            // The order text depends on PedidoId: with pedido_id 15 and pedido_numero "102" it
            // reads "Pedido #102", and with no pedido_id it is null.
            return new NotaFiscalModel
            {
                Id = nota.Id,
                PedidoId = nota.PedidoId,
                Numero = nota.Numero,
                DataEmissao = nota.DataEmissao,
                DataEmissaoFormatada = $"Emitida em {nota.DataEmissao:dd/MM/yyyy}",
                Valor = nota.Valor,
                ValorFormatado = nota.Valor.Monetario(),
                LinkPdf = nota.LinkPdf,
                LinkXml = nota.LinkXml,
                PedidoNumero = nota.PedidoId.HasValue ? $"Pedido #{nota.PedidoNumero}" : null,
                PedidoSincronizado = PedidoSincronizado(nota.PedidoId, pedidoGateway)
            };
        }

        /// <summary>
        /// The &amp;&amp; short-circuits, so the gateway is queried only for invoices carrying an
        /// order ID; the rest get false.
        /// </summary>
        static bool PedidoSincronizado(int? pedidoId, IPedidoGateway pedidoGateway)
        {
            return pedidoId.HasValue && pedidoGateway.VerificarSeOPedidoEstaSincronizado(pedidoId.Value);
        }
    }
}
