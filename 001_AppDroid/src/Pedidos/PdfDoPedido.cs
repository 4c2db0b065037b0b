/*
 * Generates and opens the PDF of an order. GerarPdfAsync runs validation, a permission check, a
 * zero-quantity check and the download from the online service. If a step fails, it stops without
 * opening anything. Otherwise it opens the file in an installed viewer, and if no app can handle
 * it, shows a dialog that leads to the Play Store. When permission is missing, the request is sent
 * with the given request code and the method returns. The grant results can then be passed to
 * ExibirMensagemSeUsuarioNegouPermissoesAsync, which shows an alert when any permission was
 * denied.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Uri = Android.Net.Uri;
using Android.Widget;
using App.Droid.Utils;
using Core.Pedidos;
using Core.Pedidos.PDF;
using Java.IO;
using File = Java.IO.File;
using System.Linq;
using System.Threading.Tasks;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;

namespace App.Droid.Pedidos
{
    public class PdfDoPedido
    {
        private readonly Activity _activity;
        private readonly IAlertView _alertView;
        private readonly GeradorDePDF _geradorDePdf;
        private readonly IPedidoService _pedidoService;
        private readonly PermissoesAplicativo _permissoesAplicativo;
        private readonly int _requestCodeParaChecagemDePermissoes;

        public PdfDoPedido(
            Activity activity,
            IAlertView alertView, 
            GeradorDePDF geradorDePdf, 
            IPedidoService pedidoService,
            PermissoesAplicativo permissoesAplicativo,
            int requestCodeParaChecagemDePermissoes)
        {
            _activity = activity;
            _alertView = alertView;
            _geradorDePdf = geradorDePdf;
            _pedidoService = pedidoService;
            _permissoesAplicativo = permissoesAplicativo;
            _requestCodeParaChecagemDePermissoes = requestCodeParaChecagemDePermissoes;
        }

        /// <summary>
        /// Returns without opening anything if validation reports errors or the download step
        /// returns null.
        /// </summary>
        public async Task GerarPdfAsync(Pedido pedido)
        {
            if (_geradorDePdf.PdfPossuiErrosDeValidacao(pedido))
                return;

            var caminhoPdf = await BaixarPdfGeradoPeloOnlineAsync(pedido);
            if (caminhoPdf == null)
                return;

            AbrirArquivoPdf(caminhoPdf);
        }

        /// <summary>
        /// Returns null in three cases. One is a missing permission, after the request is sent, so
        /// the caller must start again once it is granted. Another is the zero-quantity check
        /// returning true. The last is a download that yields no path, after an error alert is
        /// shown.
        /// </summary>
        private async Task<string> BaixarPdfGeradoPeloOnlineAsync(Pedido pedido)
        {
            if (!_permissoesAplicativo.PossuiPermissaoDeLeituraEEscrita())
            {
                _permissoesAplicativo.SolicitarPermissaoDeLeituraEEscrita(_requestCodeParaChecagemDePermissoes);
                return null;
            }

            if (await _pedidoService.ExibirMensagemSePedidoPossuirItemComQuantidadeZeradaAsync(pedido, "gerar o PDF"))
                return null;
            
            var caminhoPdf = await _geradorDePdf.BaixarPdfGeradoPeloOnline(pedido);

            if (caminhoPdf == null)
            {
                await _alertView.ExibirMensagem("Visualizar PDF", "Ocorreu um erro ao fazer o download do PDF.", "Fechar");
                return null;
            }

            return caminhoPdf;
        }

        /// <summary>
        /// Does nothing if the file does not exist or ExibirPdf returns no intent.
        /// </summary>
        private void AbrirArquivoPdf(string caminhoPdf)
        {
            var pdfFile = new File(caminhoPdf);
            if (!pdfFile.Exists())
                return;
            
            var intent = UtilsAndroid.ExibirPdf(_activity, pdfFile);
            if (intent != null)
            {
                // Checks that some app can handle the intent before StartActivity, which would
                // otherwise throw ActivityNotFoundException.
                var intentActivities = _activity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);

                if(intentActivities.Any())
                {
                    _activity.StartActivity(intent);
                    return;
                }

                VerificarInstalacaoDeLeitorDePdf();
            }
        }

        private void VerificarInstalacaoDeLeitorDePdf()
        {
            // A yes/no dialog whose buttons are relabeled: the "Nao" button becomes "Abrir Play
            // Store" and the "Sim" button becomes "Fechar", and the handler below follows that
            // mapping.
            var dialogLeitorPdf = new CustomDialog(
                    _activity,
                    TipoDialog.SimNao,
                    "Nenhum leitor encontrado!",
                    "Não encontramos nenhum leitor de PDF instalado no seu dispositivo. Você pode fazer o download através da loja Google Play Store."
                );

            var btnAbrirPlayStore = dialogLeitorPdf.FindViewById<Button>(Resource.Id.btn_nao);
            var btnFechar = dialogLeitorPdf.FindViewById<Button>(Resource.Id.btn_sim);

            if (btnAbrirPlayStore != null)
                btnAbrirPlayStore.Text = "Abrir Play Store";

            if (btnFechar != null)
                btnFechar.Text = "Fechar";

            dialogLeitorPdf.BotaoClicado += delegate(TipoBotao botao)
            {
                switch (botao)
                {
                    case TipoBotao.Sim:
                        dialogLeitorPdf.Dismiss();
                        break;
                    case TipoBotao.Nao:
                        {
                            try
                            {
                                _activity.StartActivity(new Intent(Intent.ActionView,
                                    Uri.Parse($"market://details?id={_activity.PackageName}")));
                            }
                            catch (ActivityNotFoundException)
                            {
                                _activity.StartActivity(new Intent(Intent.ActionView,
                                    Uri.Parse(
                                        $"https://play.google.com/store/apps/details?id={_activity.PackageName}")));
                            }

                            break;
                        }
                }
            };

            dialogLeitorPdf.Show();
        }

        public async Task<bool> ExibirMensagemSeUsuarioNegouPermissoesAsync(Permission[] grantResults)
        {
            // Gives true and shows an alert if any result is Denied; an empty array gives false.
            if (grantResults.Where((_, i) => grantResults[i] == Permission.Denied).ToList().Any())
            {
                await _alertView.ExibirMensagem("Visualizar PDF", "Para visualizar o PDF é necessário conceder permissão de Leitura e Escrita.", "Fechar");
                return true;
            }

            return false;
        }
    }
}
