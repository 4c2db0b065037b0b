// Stand-in for Android.Widget.Filter (Mono.Android): filters on the UI loop (PerformFiltering), then publishes the
// results (PublishResults) and tells the listener how many items are left.
using System;
using Android.Runtime;
using Java.Lang;

namespace Android.Widget
{
    public abstract class Filter : Java.Lang.Object
    {
        protected Filter() { }
        protected Filter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        protected abstract FilterResults PerformFiltering(ICharSequence constraint);
        protected abstract void PublishResults(ICharSequence constraint, FilterResults results);

        public virtual ICharSequence ConvertResultToStringFormatted(Java.Lang.Object resultValue)
            => resultValue == null ? new Java.Lang.String("") : new Java.Lang.String(resultValue.ToString());

        public string ConvertResultToString(Java.Lang.Object resultValue) => ConvertResultToStringFormatted(resultValue)?.ToString();

        public void InvokeFilter(ICharSequence constraint) => InvokeFilter(constraint, null);
        public void InvokeFilter(string constraint) => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint), null);
        public void InvokeFilter(string constraint, IFilterListener listener)
            => InvokeFilter(constraint == null ? null : new Java.Lang.String(constraint), listener);

        // Android filters on a worker thread and publishes on the UI thread; here both steps run in turn on the UI loop.
        public void InvokeFilter(ICharSequence constraint, IFilterListener listener)
        {
            Android.Host.Dispositivo.Post(() =>
            {
                var resultados = PerformFiltering(constraint) ?? new FilterResults();
                PublishResults(constraint, resultados);
                listener?.OnFilterComplete(resultados.Count);
            });
        }

        public class FilterResults : Java.Lang.Object
        {
            public FilterResults() { }
            protected FilterResults(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int Count { get; set; }
            public Java.Lang.Object Values { get; set; }
        }

        public interface IFilterListener : IJavaObject
        {
            void OnFilterComplete(int count);
        }
    }
}
