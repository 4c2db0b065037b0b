/*
 * Assembles a GeradorDePDF from SQLite-backed gateways, the alert view and the logged-in company,
 * leaving the connectivity check, device context and output directory to the caller.
 */
using Core.Clientes;
using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Pedidos.TiposDePedido;
using Core.Produtos.Imagens;
using Core.Produtos;
using Core.Transportadoras;

namespace Core.Pedidos.PDF
{
    public static class GeradorDePDFFactory
    {
        public static GeradorDePDF Make(IConexaoInternet conexaoInternet, IDeviceContext deviceContext, string diretorioParaSalvarPdfDoPedido)
        {
            var alertView = AlertViewFactory.Make();
            // The ! only silences the nullable warning, so calling this with no company logged in
            // throws NullReferenceException. The same ID goes both to the generator and to the
            // product gateway.
            int empresaId = Sessao.sessao.EmpresaLogada!.ID;
            var colaboradorGateway = ColaboradorGatewaySQLiteFactory.Make();
            var tipoPedidoGateway = new TipoPedidoGatewaySQLite();
            var clienteGateway = ClienteGatewaySQLiteFactory.Make();
            var transportadoraGateway = TransportadoraGatewaySQLiteFactory.Make();
            var obterUrlDaImagemDoProduto = new ObterUrlDaImagemDoProduto();
            var produtoGateway = ProdutoGatewaySQLiteFactory.Make(empresaId);

            return new GeradorDePDF(alertView,
                                    conexaoInternet,
                                    empresaId,
                                    colaboradorGateway,
                                    tipoPedidoGateway,
                                    clienteGateway,
                                    transportadoraGateway,
                                    obterUrlDaImagemDoProduto,
                                    produtoGateway,
                                    deviceContext,
                                    diretorioParaSalvarPdfDoPedido);
        }
    }
}
