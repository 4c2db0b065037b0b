// Stand-in for AndroidX.Lifecycle.ILifecycleOwner / ILifecycleObserver / ILifecycleEventObserver (androidx.lifecycle).
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public interface ILifecycleOwner : IJavaObject
    {
        Lifecycle Lifecycle { get; }
    }

    public interface ILifecycleObserver : IJavaObject
    {
    }

    public interface ILifecycleEventObserver : ILifecycleObserver
    {
        void OnStateChanged(ILifecycleOwner source, Lifecycle.Event e);
    }

    public interface IDefaultLifecycleObserver : ILifecycleObserver
    {
        void OnCreate(ILifecycleOwner owner) { }
        void OnStart(ILifecycleOwner owner) { }
        void OnResume(ILifecycleOwner owner) { }
        void OnPause(ILifecycleOwner owner) { }
        void OnStop(ILifecycleOwner owner) { }
        void OnDestroy(ILifecycleOwner owner) { }
    }
}
