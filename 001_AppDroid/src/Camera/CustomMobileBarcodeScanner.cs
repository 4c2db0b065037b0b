/*
 * Runs a ZXing scan in CustomZxingActivity and returns the outcome as a Task. Inside a factory
 * task it copies the overlay, texts and options into ZxingActivity's static settings, with
 * continuous scanning off, and installs cancel and completion handlers. It then starts the
 * activity and blocks on a ManualResetEvent until either handler fires. The task yields the
 * scanned Result, or null when the scan is cancelled.
 */
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Xamarin.Essentials;
using ZXing;
using ZXing.Mobile;
using Result = ZXing.Result;

namespace App.Droid.Camera
{
    public class CustomMobileBarcodeScanner : MobileBarcodeScanner
    {
		public override Task<Result> Scan(MobileBarcodeScanningOptions options)
		{
			var ctx = Platform.CurrentActivity ?? Platform.AppContext;

			return Task.Factory.StartNew(() =>
			{
				var waitScanResetEvent = new System.Threading.ManualResetEvent(false);

				var intent = new Intent(ctx, typeof(CustomZxingActivity));
				intent.AddFlags(ActivityFlags.NewTask);

				ZxingActivity.UseCustomOverlayView = this.UseCustomOverlay;
				ZxingActivity.CustomOverlayView = this.CustomOverlay;
				ZxingActivity.ScanningOptions = options;
				ZxingActivity.ScanContinuously = false;
				ZxingActivity.TopText = this.TopText;
				ZxingActivity.BottomText = this.BottomText;

				Result scanResult = null;

				ZxingActivity.CanceledHandler = () => 
				{
					waitScanResetEvent.Set();
				};

				ZxingActivity.ScanCompletedHandler = (result) => 
				{
					scanResult = result;
					waitScanResetEvent.Set ();
				};
				
				ctx.StartActivity(intent);

				waitScanResetEvent.WaitOne();
				return scanResult;
			});
		}
    }
}
