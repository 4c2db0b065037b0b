// Stand-in for Xamarin.Google.Android.Play.Core.Review.Testing.FakeReviewManager (Play In-App Review): a review manager
// for tests; both flows succeed and nothing is shown.
using Android.App;
using Android.Content;
using Android.Gms.Tasks;

namespace Xamarin.Google.Android.Play.Core.Review.Testing
{
    public class FakeReviewManager : Java.Lang.Object, IReviewManager
    {
        public FakeReviewManager(Context context) { }

        public Task RequestReviewFlow()
        {
            var fonte = new TaskCompletionSource();
            fonte.SetResult(new InfoDaAvaliacao());
            return fonte.Task;
        }

        public Task LaunchReviewFlow(Activity activity, ReviewInfo reviewInfo)
        {
            var fonte = new TaskCompletionSource();
            if (reviewInfo == null) fonte.SetException(new ReviewException(-2));
            else fonte.SetResult(null);
            return fonte.Task;
        }
    }
}
