// Stand-in for Java.Lang.IRunnable and Java.Lang.Runnable (Mono.Android): a piece of work handed to a Handler or a view.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public interface IRunnable : IJavaObject
    {
        void Run();
    }

    public class Runnable : Object, IRunnable
    {
        readonly Action handler;

        public Runnable() { }
        public Runnable(Action handler) { this.handler = handler; }
        protected Runnable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void Run() => handler?.Invoke();
    }
}
