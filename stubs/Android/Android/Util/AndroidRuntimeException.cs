// Stand-in for Android.Util.AndroidRuntimeException (Mono.Android): base of the framework's runtime errors.
namespace Android.Util
{
    public class AndroidRuntimeException : Java.Lang.RuntimeException
    {
        public AndroidRuntimeException() { }
        public AndroidRuntimeException(string name) : base(name) { }
    }
}
