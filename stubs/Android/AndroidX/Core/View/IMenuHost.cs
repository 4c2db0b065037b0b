// Stand-in for AndroidX.Core.View.IMenuHost / IMenuProvider (androidx.core): menu providers add items to a host's menu
// and hear their items chosen; a provider tied to a lifecycle owner is in the menu only while the owner is in the state.
using Android.Runtime;
using Android.Views;
using AndroidX.Lifecycle;

namespace AndroidX.Core.View
{
    public interface IMenuProvider : IJavaObject
    {
        void OnCreateMenu(IMenu menu, MenuInflater menuInflater);
        bool OnMenuItemSelected(IMenuItem menuItem);
        void OnPrepareMenu(IMenu menu) { }
        void OnMenuClosed(IMenu menu) { }
    }

    public interface IMenuHost : IJavaObject
    {
        void AddMenuProvider(IMenuProvider provider);
        void AddMenuProvider(IMenuProvider provider, ILifecycleOwner owner);
        void AddMenuProvider(IMenuProvider provider, ILifecycleOwner owner, Lifecycle.Lifecycle.State state);
        void RemoveMenuProvider(IMenuProvider provider);
        void InvalidateMenu();
    }
}
