/*
 * Wraps the Play review manager created from the activity and keeps the activity, because the
 * launch call needs it. The request and launch calls are each routed to either the real or the
 * fake manager by _usesFakeManager. While that flag keeps its initial false value, both calls go
 * to the manager built in the constructor.
 */
using Android.App;
using Android.Gms.Tasks;
using Task = Android.Gms.Tasks.Task;
using Xamarin.Google.Android.Play.Core.Review;
using Xamarin.Google.Android.Play.Core.Review.Testing;

namespace App.Droid.AvaliacoesDoApp;

public class SelecionarGerenteDeAvaliacao
{
    private FakeReviewManager _fakeReviewManager;
    private IReviewManager _reviewManager;
    private bool _usesFakeManager = false;
    private Activity _activity;

    public SelecionarGerenteDeAvaliacao(Activity activity)
    {
        _activity = activity;
        _reviewManager = ReviewManagerFactory.Create(activity);
    }

    public Task RequisitarAvaliacao()
    {
        if (!_usesFakeManager)
        {
            return _reviewManager.RequestReviewFlow();
        }

        return _fakeReviewManager.RequestReviewFlow();
    }

    public Task ExecutarAvaliacao(ReviewInfo reviewInfo)
    {
        if (!_usesFakeManager)
        {
            return _reviewManager.LaunchReviewFlow(_activity, reviewInfo);
        }

        return _fakeReviewManager.LaunchReviewFlow(_activity, reviewInfo);
    }

    private void DescartarGerente()
    {
        if (_usesFakeManager)
        {
            _fakeReviewManager.Dispose();
        }
        else
        {
            _reviewManager.Dispose();
        }
    }
}
