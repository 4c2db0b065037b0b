// Stand-in for ZXing.Mobile (ZXing.Net.Mobile) without a camera: Scan opens the ZxingActivity, which returns the code the
// device has set (MobileBarcodeScanner.CodigoLido, used once) as the result, else cancels (a null result).
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using ZXing;

namespace ZXing.Mobile
{
    public class CameraResolution
    {
        public int Width { get; set; }
        public int Height { get; set; }
    }

    public delegate CameraResolution CameraResolutionSelectorDelegate(List<CameraResolution> availableResolutions);

    public class MobileBarcodeScanningOptions
    {
        public CameraResolutionSelectorDelegate CameraResolutionSelector { get; set; }
        public IEnumerable<BarcodeFormat> PossibleFormats { get; set; } = new List<BarcodeFormat>();
        public bool? TryHarder { get; set; }
        public bool? UseFrontCameraIfAvailable { get; set; }
        public int DelayBetweenAnalyzingFrames { get; set; } = 150;
        public bool AutoRotate { get; set; }

        public static MobileBarcodeScanningOptions Default => new MobileBarcodeScanningOptions();
    }

    public abstract class MobileBarcodeScannerBase
    {
        public string TopText { get; set; }
        public string BottomText { get; set; }
        public string CancelButtonText { get; set; } = "Cancel";
        public string FlashButtonText { get; set; } = "Flash";
        public bool UseCustomOverlay { get; set; }
        public View CustomOverlay { get; set; }

        public Task<Result> Scan() => Scan(MobileBarcodeScanningOptions.Default);
        public abstract Task<Result> Scan(MobileBarcodeScanningOptions options);
        public virtual void Cancel() => ZxingActivity.Cancelar();
    }

    public class MobileBarcodeScanner : MobileBarcodeScannerBase
    {
        /// <summary>The code the device's "camera" reads at the next scan (then cleared); null means nothing is read.</summary>
        public static string CodigoLido { get; set; }
        public static BarcodeFormat FormatoLido { get; set; } = BarcodeFormat.EAN_13;

        /// <summary>
        /// Does nothing here; ZXing.Net.Mobile keeps the Application for later scans, while this
        /// Scan takes its context from the device.
        /// </summary>
        public static void Initialize(Application app) { }

        public override Task<Result> Scan(MobileBarcodeScanningOptions options)
        {
            var contexto = Android.Host.Dispositivo.AtividadeAtual ?? (Context)Android.Host.Dispositivo.Aplicacao;
            var fonte = new TaskCompletionSource<Result>();
            ZxingActivity.UseCustomOverlayView = UseCustomOverlay;
            ZxingActivity.CustomOverlayView = CustomOverlay;
            // The options are stored but never read here, so formats, TryHarder and the resolution
            // choice have no effect, unlike ZXing.Net.Mobile.
            ZxingActivity.ScanningOptions = options;
            ZxingActivity.ScanContinuously = false;
            ZxingActivity.TopText = TopText;
            ZxingActivity.BottomText = BottomText;
            ZxingActivity.CanceledHandler = () => fonte.TrySetResult(null);
            ZxingActivity.ScanCompletedHandler = r => fonte.TrySetResult(r);
            var intent = new Intent(contexto, typeof(ZxingActivity));
            intent.AddFlags(ActivityFlags.NewTask);
            contexto.StartActivity(intent);
            return fonte.Task;
        }
    }

    public class ZxingActivity : AndroidX.Fragment.App.FragmentActivity
    {
        static ZxingActivity atual;

        public static bool UseCustomOverlayView { get; set; }
        public static View CustomOverlayView { get; set; }
        public static MobileBarcodeScanningOptions ScanningOptions { get; set; }
        public static bool ScanContinuously { get; set; }
        public static string TopText { get; set; }
        public static string BottomText { get; set; }
        public static Action CanceledHandler { get; set; }
        public static Action<Result> ScanCompletedHandler { get; set; }

        bool terminou;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            atual = this;
            if (UseCustomOverlayView && CustomOverlayView != null)
            {
                (CustomOverlayView.Parent as ViewGroup)?.RemoveView(CustomOverlayView);
                SetContentView(CustomOverlayView);
                return;
            }
            var tela = new LinearLayout(this) { Orientation = Orientation.Vertical };
            if (TopText != null) tela.AddView(new TextView(this) { Text = TopText });
            if (BottomText != null) tela.AddView(new TextView(this) { Text = BottomText });
            // Shows no camera preview, only the top and bottom texts.
            SetContentView(tela);
        }

        protected override void OnResume()
        {
            base.OnResume();
            var codigo = MobileBarcodeScanner.CodigoLido;
            // Without a code set, the scan cancels as soon as the activity resumes instead of
            // waiting for a barcode.
            if (codigo == null)
            {
                Terminar(null);
                return;
            }
            MobileBarcodeScanner.CodigoLido = null;
            // The result has no raw bytes or result points, and its format is FormatoLido whatever
            // formats were asked for.
            Terminar(new Result(codigo, null, null, MobileBarcodeScanner.FormatoLido));
        }

        public override void OnBackPressed() => Terminar(null);

        void Terminar(Result resultado)
        {
            if (terminou) return;
            terminou = true;
            if (resultado == null) CanceledHandler?.Invoke();
            else ScanCompletedHandler?.Invoke(resultado);
            Finish();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();
            if (atual == this) atual = null;
            if (!terminou) { terminou = true; CanceledHandler?.Invoke(); }
        }

        internal static void Cancelar() => Android.Host.Dispositivo.Post(() => atual?.Terminar(null));
    }
}
