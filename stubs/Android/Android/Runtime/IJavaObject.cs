// Stand-in for Android.Runtime.IJavaObject (Mono.Android): an object that has a Java peer (here, a handle number).
using System;

namespace Android.Runtime
{
    public interface IJavaObject : IDisposable
    {
        IntPtr Handle { get; }
    }
}
