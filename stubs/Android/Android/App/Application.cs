// Stand-in for Android.App.Application (Mono.Android): the process-wide application object; tells the registered
// IActivityLifecycleCallbacks about every activity's lifecycle.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Runtime;

namespace Android.App
{
    public class Application : ContextWrapper, IComponentCallbacks
    {
        readonly List<IActivityLifecycleCallbacks> callbacks = new List<IActivityLifecycleCallbacks>();

        public Application() : base(null) { }
        protected Application(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The application's context (Xamarin's Application.Context).</summary>
        public static Context Context => Android.Host.Dispositivo.Aplicacao;

        public interface IActivityLifecycleCallbacks : IJavaObject
        {
            void OnActivityCreated(Activity activity, Bundle savedInstanceState);
            void OnActivityDestroyed(Activity activity);
            void OnActivityPaused(Activity activity);
            void OnActivityResumed(Activity activity);
            void OnActivitySaveInstanceState(Activity activity, Bundle outState);
            void OnActivityStarted(Activity activity);
            void OnActivityStopped(Activity activity);
        }

        public virtual void OnCreate() { }
        public virtual void OnTerminate() { }
        public virtual void OnLowMemory() { }
        public virtual void OnTrimMemory([GeneratedEnum] TrimMemory level) { }
        public virtual void OnConfigurationChanged(Configuration newConfig) { }

        public void RegisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks) callbacks.Add(callback);
        }

        public void UnregisterActivityLifecycleCallbacks(IActivityLifecycleCallbacks callback)
        {
            lock (callbacks) callbacks.Remove(callback);
        }

        IActivityLifecycleCallbacks[] Callbacks
        {
            get { lock (callbacks) return callbacks.ToArray(); }
        }

        internal void DispatchActivityCreated(Activity a, Bundle b) { foreach (var c in Callbacks) c.OnActivityCreated(a, b); }
        internal void DispatchActivityStarted(Activity a) { foreach (var c in Callbacks) c.OnActivityStarted(a); }
        internal void DispatchActivityResumed(Activity a) { foreach (var c in Callbacks) c.OnActivityResumed(a); }
        internal void DispatchActivityPaused(Activity a) { foreach (var c in Callbacks) c.OnActivityPaused(a); }
        internal void DispatchActivityStopped(Activity a) { foreach (var c in Callbacks) c.OnActivityStopped(a); }
        internal void DispatchActivitySaveInstanceState(Activity a, Bundle b) { foreach (var c in Callbacks) c.OnActivitySaveInstanceState(a, b); }
        internal void DispatchActivityDestroyed(Activity a) { foreach (var c in Callbacks) c.OnActivityDestroyed(a); }
    }

    public enum TrimMemory
    {
        RunningModerate = 5,
        RunningLow = 10,
        RunningCritical = 15,
        UiHidden = 20,
        Background = 40,
        Moderate = 60,
        Complete = 80
    }

    public enum Result
    {
        Canceled = 0,
        Ok = -1,
        FirstUser = 1
    }
}

namespace Android.Content
{
    public interface IComponentCallbacks : Android.Runtime.IJavaObject
    {
        void OnConfigurationChanged(Android.Content.Res.Configuration newConfig);
        void OnLowMemory();
    }
}
