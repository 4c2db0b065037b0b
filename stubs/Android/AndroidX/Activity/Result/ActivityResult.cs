// Stand-in for AndroidX.Activity.Result.ActivityResult / IActivityResultCallback (androidx.activity): the result code and
// data an activity started for result sent back, and the callback that receives it.
using Android.App;
using Android.Content;
using Android.Runtime;

namespace AndroidX.Activity.Result
{
    public sealed class ActivityResult : Java.Lang.Object
    {
        public ActivityResult(int resultCode, Intent data)
        {
            ResultCode = resultCode;
            Data = data;
        }

        public int ResultCode { get; }
        public Intent Data { get; }

        public override string ToString() => "ActivityResult{resultCode=" + (Android.App.Result)ResultCode + ", data=" + Data + "}";
    }

    public interface IActivityResultCallback : IJavaObject
    {
        void OnActivityResult(Java.Lang.Object result);
    }

    public interface IActivityResultCaller : IJavaObject
    {
        ActivityResultLauncher RegisterForActivityResult(Contract.ActivityResultContract contract, IActivityResultCallback callback);
    }
}
