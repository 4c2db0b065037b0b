/*
 * Assorted Android helpers for building intents that open a URL, the dialer or an e-mail composer,
 * for screen geometry and unit conversion, for a list footer message, for autofill opt-out and for
 * opening PDF files. AbrirArquivoPdf builds a viewing intent with ExibirPdf and starts it when
 * some installed app can handle it. Otherwise it shows a dialog offering to open the app store.
 * The intent builders return intents without starting them, so starting them is left to the
 * caller.
 */
using System.Linq;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Webkit;
using AndroidX.Core.Content;
using App.Droid.Utils.Componentes;
using Core.Infraestrutura.Utils;
using Java.IO;
using Rect = Android.Graphics.Rect;
using File = Java.IO.File;
using Uri = Android.Net.Uri;

namespace App.Droid.Utils
{
    public static class UtilsAndroid
    {
        public static Intent CriarAberturaUrl(string url)
        {
            var intent = new Intent(Intent.ActionView);
            intent.SetData(Uri.Parse(url));
            return intent;
        }

        public static Intent CriarAberturaDeTelefone(string uri)
        {
            // ActionDial opens the dialer with the number from a tel: URI filled in; it does not
            // place the call.
            var intent = new Intent(Intent.ActionDial);
            intent.SetData(Uri.Parse(uri));
            return intent;
        }

        public static Intent CriarAberturaDeEmail(string uri)
        {
            // ActionSendto with a mailto: URI is answered by e-mail apps.
            var intent = new Intent(Intent.ActionSendto);
            intent.SetData(Uri.Parse(uri));
            return intent;
        }

        /// <summary>
        /// x and y must be screen coordinates, because the view's top-left corner is taken on
        /// screen. Edges are excluded: a 50 by 30 view at (100, 200) accepts x strictly between 100
        /// and 150 and y strictly between 200 and 230.
        /// </summary>
        public static bool IsPointInsideView(float x, float y, View view)
        {
            var location = new int[2];
            view.GetLocationOnScreen(location);

            Rect rect = new Rect();
            view.GetDrawingRect(rect);

            int viewX1 = location[0];
            int viewY1 = location[1];

            return (x > viewX1 && x < (viewX1 + rect.Width()) && y > viewY1 && y < (viewY1 + rect.Height()));
        }

        public static bool EstaUsandoTablet(Context context)
        {
            var displayMetricts = context.Resources.DisplayMetrics;
            // Pixels over density gives dp, so a device counts as a tablet when its shorter side
            // is at least 600 dp, Android's smallest width for a 7" tablet; a tall phone's long
            // side does not count. For example 1080 px at density 2.75 gives 392.7.
            var asHeight = displayMetricts.HeightPixels / displayMetricts.Density;
            var asWidth = displayMetricts.WidthPixels / displayMetricts.Density;

            return Math.Min(asHeight, asWidth) >= 600;
        }

        public static void AdicionarMensagemNoRodape(Context context, Android.Widget.ListView listView, string mensagem)
        {
            // The tag marks the footer, so repeat calls add it only once; a later call with a
            // different message keeps the first text.
            if (listView.FindViewWithTag("MENSAGEM_RODAPE") == null)
            {
                // A disabled button with no background serves as a plain text label that cannot be
                // tapped.
                var viewButton = new Android.Widget.Button(context)
                {
                    Text = mensagem,
                    TextSize = 13,
                    Enabled = false,
                    Background = null,
                    Tag = "MENSAGEM_RODAPE"
                };
                listView.AddFooterView(viewButton);
            }
        }

        public static int ConverterPixelParaDp(Context context, int resourceId)
        {
            // GetDimension returns the dimension resource already scaled to pixels for this
            // display, and the cast drops the fraction, so 44.9 becomes 44.
            var valorEmPixel = context.Resources.GetDimension(resourceId);
            return (int)valorEmPixel;
        }

        public static int ConverterDpParaPixel(this Context context, int valorDp)
        {
            // Multiplies by the display density: 16 dp at density 2.75 gives 44, truncated by the
            // cast.
            return (int)TypedValue.ApplyDimension(ComplexUnitType.Dip, valorDp, context.Resources
                                                                                       .DisplayMetrics);
        }

        /// <summary>
        /// Returns null when the file is missing or when building the intent throws (the error is
        /// logged), so callers must check for null.
        /// </summary>
        public static Intent ExibirPdf(Context context, File file)
        {
            if (!file.Exists())
            {
                return null;
            }

            try
            {
                var intent = new Intent(Intent.ActionView);
                var uri = Uri.FromFile(file);
                intent.SetDataAndType(uri, "application/pdf");
                // NewTask is required when starting an activity from a Context that is not an
                // Activity; together with ClearTask it makes the viewer start in a fresh task.
                intent.SetFlags(ActivityFlags.ClearTop |
                                ActivityFlags.ClearTask |
                                ActivityFlags.NewTask);

                
                Uri pdfUri;

                // From API 24 (N) on, file URIs cannot be passed to other apps, so a FileProvider
                // content URI is used with a read grant; older versions use the plain file URI.
                if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
                {
                    pdfUri = FileProvider.GetUriForFile(context, context.Resources.GetString(Resource.String.quality_app_authorities), file);

                    intent.AddFlags(ActivityFlags.GrantReadUriPermission);
                }
                else
                {
                    pdfUri = Uri.FromFile(file);
                }

                // This call replaces the data and type set earlier with the URI chosen above.
                intent.SetDataAndType(pdfUri, "application/pdf");

                return intent;
            }
            catch (System.Exception ex)
            {
                DevLogGateway.LogarErro(ex);
            }

            return null;
        }

        public static void DesabilitaAutoFillParaEvitarBugDoMotoX4ComAndroid8(Android.App.Activity activity)
        {
            // The autofill property exists only from API 26 (O) on; NoExcludeDescendants leaves
            // the whole window, children included, out of autofill.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
            {
                activity.Window.DecorView.ImportantForAutofill = ImportantForAutofill.NoExcludeDescendants;
            }
        }

        public static string ObterDiretorioParaSalvarPdf(Context context)
        {
            // Before Android 10 (Q) a fixed shared-storage path is returned. From Q on it is the
            // app-specific external files directory, which can be null when external storage is
            // unavailable.
            return Build.VERSION.SdkInt < BuildVersionCodes.Q ? "/sdcard" : context.GetExternalFilesDir(null)?.AbsolutePath;
        }

        public static void AbrirArquivoPdf(Context context, string caminhoPdf)
        {
            var file = new File(caminhoPdf);

            if (!file.Exists()) return;

            var intent = UtilsAndroid.ExibirPdf(context, file);
            if (intent == null) return;

            // Checking for a handler first avoids ActivityNotFoundException and lets the store
            // dialog show instead.
            if (context.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.Activities).Any())
            {
                context.StartActivity(intent);
                return;
            }

            VerificarInstalacaoDeLeitorDePdf(context);
        }

        private static void VerificarInstalacaoDeLeitorDePdf(Context context)
        {
            var dialogLeitorPdf = new CustomDialog(context, TipoDialog.SimNao, "Nenhum leitor encontrado!", "Não encontramos nenhum leitor de PDF instalado no seu dispositivo. Você pode fazer o download através da loja Google Play Store.");
            dialogLeitorPdf.FindViewById<Android.Widget.Button>(Resource.Id.btn_confirmar).Text = "Abrir Play Store";
            dialogLeitorPdf.FindViewById<Android.Widget.Button>(Resource.Id.btn_cancelar).Text = "Fechar";
            dialogLeitorPdf.BotaoClicado += botao =>
            {
                switch (botao)
                {
                    // As the labels above say, Sim (confirm) opens the store and Nao (cancel) only
                    // closes the dialog.
                    case TipoBotao.Nao:
                        dialogLeitorPdf.Dismiss();
                        break;

                    case TipoBotao.Sim:
                        try
                        {
                            // The market: scheme opens the store app's page for this app's own
                            // package name; if no app handles that scheme, the web store page is
                            // opened instead.
                            context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView,
                                Uri.Parse("market://details?id=" + context.PackageName)));
                        }
                        catch (Android.Content.ActivityNotFoundException)
                        {
                            context.StartActivity(new Android.Content.Intent(Android.Content.Intent.ActionView,
                                Uri.Parse("https://play.google.com/store/apps/details?id=" +
                                          context.PackageName)));
                        }
                        break;
                }
            };
            dialogLeitorPdf.Show();
        }
    }
}
