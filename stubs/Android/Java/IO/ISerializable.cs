// Stand-in for Java.IO.ISerializable (Mono.Android): a Java object that may be put in a Bundle as it is.
using Android.Runtime;

namespace Java.IO
{
    public interface ISerializable : IJavaObject { }
}
