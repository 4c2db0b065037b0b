// Stand-in for Android.Database.DataSetObserver (Mono.Android): told by an adapter when its data changed.
using System;
using Android.Runtime;

namespace Android.Database
{
    public abstract class DataSetObserver : Java.Lang.Object
    {
        protected DataSetObserver() { }
        protected DataSetObserver(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void OnChanged() { }
        public virtual void OnInvalidated() { }
    }
}
