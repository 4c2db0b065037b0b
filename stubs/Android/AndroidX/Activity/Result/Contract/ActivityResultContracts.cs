// Stand-in for AndroidX.Activity.Result.Contract.ActivityResultContract(s) (androidx.activity): how an input becomes the
// intent to start and how the reply becomes the result; StartActivityForResult passes the intent and returns an
// ActivityResult.
using Android.Content;

namespace AndroidX.Activity.Result.Contract
{
    public abstract class ActivityResultContract : Java.Lang.Object
    {
        public abstract Intent CreateIntent(Context context, Java.Lang.Object input);
        public abstract Java.Lang.Object ParseResult(int resultCode, Intent intent);
    }

    public sealed class ActivityResultContracts : Java.Lang.Object
    {
        ActivityResultContracts() { }

        public sealed class StartActivityForResult : ActivityResultContract
        {
            public const string ExtraActivityOptionsBundle = "androidx.activity.result.contract.extra.ACTIVITY_OPTIONS_BUNDLE";

            public override Intent CreateIntent(Context context, Java.Lang.Object input) => (Intent)input;

            public override Java.Lang.Object ParseResult(int resultCode, Intent intent) => new ActivityResult(resultCode, intent);
        }
    }
}
