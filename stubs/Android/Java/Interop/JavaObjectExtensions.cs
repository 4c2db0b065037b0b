// Stand-in for Java.Interop's JavaObjectExtensions and ExportAttribute (Mono.Android): JavaCast (a checked cast here,
// there is no JNI) and the marker for methods exported to Java.
using System;
using Android.Runtime;

namespace Java.Interop
{
    public static class JavaObjectExtensions
    {
        public static TResult JavaCast<TResult>(this IJavaObject instance) where TResult : class, IJavaObject
            => Android.Runtime.Extensions.JavaCast<TResult>(instance);
    }

    [AttributeUsage(AttributeTargets.Method | AttributeTargets.Constructor, AllowMultiple = false)]
    public sealed class ExportAttribute : Attribute
    {
        public ExportAttribute() { }
        public ExportAttribute(string name) { Name = name; }
        public string Name { get; }
        public Type[] Throws { get; set; }
    }
}
