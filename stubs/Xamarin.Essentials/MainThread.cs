// Stand-in for Xamarin.Essentials.MainThread (Android): the main thread is the device's UI loop.
using Android.Host;

namespace Xamarin.Essentials
{
    public static class MainThread
    {
        public static bool IsMainThread => Dispositivo.EhThreadDaUi;

        public static void BeginInvokeOnMainThread(Action action)
        {
            if (IsMainThread) action();
            else Dispositivo.Post(action);
        }

        public static Task InvokeOnMainThreadAsync(Action action)
        {
            if (IsMainThread)
            {
                action();
                return Task.CompletedTask;
            }
            var tcs = new TaskCompletionSource<bool>();
            Dispositivo.Post(() =>
            {
                try { action(); tcs.SetResult(true); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }

        public static Task<T> InvokeOnMainThreadAsync<T>(Func<T> func)
        {
            if (IsMainThread) return Task.FromResult(func());
            var tcs = new TaskCompletionSource<T>();
            Dispositivo.Post(() =>
            {
                try { tcs.SetResult(func()); }
                catch (Exception e) { tcs.SetException(e); }
            });
            return tcs.Task;
        }
    }
}
