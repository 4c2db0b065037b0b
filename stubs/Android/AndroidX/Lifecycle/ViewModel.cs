// Stand-in for AndroidX.Lifecycle.ViewModel / ViewModelStore / IViewModelStoreOwner (androidx.lifecycle): models kept per
// owner until the owner is destroyed for good, when OnCleared runs.
using System.Collections.Generic;
using System.Linq;
using Android.Runtime;

namespace AndroidX.Lifecycle
{
    public abstract class ViewModel : Java.Lang.Object
    {
        protected ViewModel() { }

        protected virtual void OnCleared() { }

        internal void Limpar() => OnCleared();
    }

    public interface IViewModelStoreOwner : IJavaObject
    {
        ViewModelStore ViewModelStore { get; }
    }

    public class ViewModelStore : Java.Lang.Object
    {
        readonly Dictionary<string, ViewModel> modelos = new Dictionary<string, ViewModel>();

        internal ViewModel Get(string key) => modelos.TryGetValue(key, out var modelo) ? modelo : null;

        internal void Put(string key, ViewModel viewModel)
        {
            if (modelos.TryGetValue(key, out var antigo) && antigo != viewModel) antigo.Limpar();
            modelos[key] = viewModel;
        }

        public IList<string> Keys() => modelos.Keys.ToList();

        public void Clear()
        {
            foreach (var modelo in modelos.Values.ToList()) modelo.Limpar();
            modelos.Clear();
        }
    }
}
