// Stand-in for Xamarin.Google.Android.Play.Core.Review (Play In-App Review): RequestReviewFlow gives a ReviewInfo,
// LaunchReviewFlow shows the store's review prompt on the device (a screen line); both tasks finish on the UI loop.
using System;
using Android.App;
using Android.Content;
using Android.Gms.Common.Apis;
using Android.Gms.Tasks;
using Android.Runtime;

namespace Xamarin.Google.Android.Play.Core.Review
{
    public interface IReviewManager : IJavaObject
    {
        Task RequestReviewFlow();
        Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo);
    }

    public abstract class ReviewInfo : Java.Lang.Object
    {
        internal ReviewInfo() { }
    }

    internal sealed class InfoDaAvaliacao : ReviewInfo { }

    public class ReviewException : ApiException
    {
        public ReviewException(int errorCode) : base(new Statuses(-100, "Review Error(" + errorCode + ")")) { ErrorCode = errorCode; }

        public int ErrorCode { get; }
    }

    public sealed class ReviewManagerFactory : Java.Lang.Object
    {
        ReviewManagerFactory() { }

        public static IReviewManager Create(Context context) => new GerenteDeAvaliacao(context.ApplicationContext ?? context);

        sealed class GerenteDeAvaliacao : Java.Lang.Object, IReviewManager
        {
            readonly Context contexto;

            public GerenteDeAvaliacao(Context contexto) { this.contexto = contexto; }

            public Task RequestReviewFlow()
            {
                var fonte = new TaskCompletionSource();
                // Always succeeds at once; the Play library asks the Play Store service, and its
                // task can fail.
                fonte.SetResult(new InfoDaAvaliacao());
                return fonte.Task;
            }

            public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
            {
                var fonte = new TaskCompletionSource();
                if (reviewInfo == null) fonte.SetException(new ReviewException(-2));
                else
                {
                    // Prints a device line each time; the real flow may show no prompt and never
                    // reports whether it did.
                    global::Android.Host.Dispositivo.Mostrar("Avaliação na loja: " + (contexto.PackageName ?? activity.PackageName));
                    fonte.SetResult(null);
                }
                return fonte.Task;
            }
        }
    }
}
