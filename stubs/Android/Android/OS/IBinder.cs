// Stand-in for Android.OS.IBinder and Binder (Mono.Android): a token (a window's, here) with no remote side.
using Android.Runtime;

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
        bool IsBinderAlive { get; }
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        public bool IsBinderAlive => true;
    }
}
