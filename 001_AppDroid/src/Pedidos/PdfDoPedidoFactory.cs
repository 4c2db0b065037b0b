/*
 * Builds a PdfDoPedido with its dependencies taken from the given activity. The PDF generator gets
 * an internet-connection check, a device context and the save directory for PDFs. The request code
 * is passed through unchanged, to be used when permission has to be requested.
 */
using Android.App;
using App.Droid.Utils;
using Core.Infraestrutura.UI;
using Core.Pedidos;
using Core.Pedidos.PDF;

namespace App.Droid.Pedidos
{
    public static class PdfDoPedidoFactory
    {
        public static PdfDoPedido Make(Activity activity, int requestCodeParaChecagemDePermissoes)
        {
            var alertView = AlertViewFactory.Make();
            var conexaoInternet = new ConexaoInternet(activity);
            var deviceContext = new AndroidDeviceContext(activity);
            var caminhoParaSalvarPdf = UtilsAndroid.ObterDiretorioParaSalvarPdf(activity);
            var geradorDePdf = GeradorDePDFFactory.Make(conexaoInternet, deviceContext, caminhoParaSalvarPdf);
            var pedidoService = PedidoServiceFactory.Make();
            var permissoesAplicativo = PermissoesAplicativoFactory.Make(activity);

            return new PdfDoPedido(activity, alertView, geradorDePdf, pedidoService, permissoesAplicativo, requestCodeParaChecagemDePermissoes);
        }
    }
}
