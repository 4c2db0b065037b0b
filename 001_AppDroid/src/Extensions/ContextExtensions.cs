/*
 * Helpers on a Context: one builds an AppTheme for it, the other is a 500 ms debounce that cancels
 * any pending callback each time it is called again.
 */
using System;
using Android.Content;
using Android.Runtime;
using Android.Views;
using App.Droid.Utils;
using Core.Infraestrutura;
using Core.Infraestrutura.Utils;

namespace App.Droid.Extensions
{
    public static class ContextExtensions
    {
        public static AppTheme AppTheme(this Context @this) => new AppTheme(@this);

        public static void Throttle(this Context a, ref System.Threading.CancellationTokenSource cts, Action callback)
        {
            // The caller's token source is replaced through the ref parameter. A later call renews
            // it, which cancels the previous delay so that delay's callback is skipped.
            cts = CancellationTokenSourceRenovar.Renovar(cts);
            var cancellationToken = cts.Token;
            System.Threading.Tasks.Task.Delay(TimeSpan.FromMilliseconds(500), cancellationToken).ContinueWith(_ =>
            {
                // A cancelled Delay still triggers this continuation, so this check is what
                // suppresses the callback. Otherwise the callback runs on a thread-pool thread
                // through TaskScheduler.Default, not on the UI thread.
                if (cancellationToken.IsCancellationRequested) return;
                callback();
            }, System.Threading.Tasks.TaskScheduler.Default);
        }
    }
}
