// Stand-in for AndroidX.Lifecycle.ViewModels.CreationExtras (androidx.lifecycle): extra values handed to a factory.
using System.Collections.Generic;

namespace AndroidX.Lifecycle.ViewModels
{
    public abstract class CreationExtras : Java.Lang.Object
    {
        internal readonly Dictionary<object, Java.Lang.Object> Valores = new Dictionary<object, Java.Lang.Object>();

        public Java.Lang.Object Get(object key) => Valores.TryGetValue(key, out var valor) ? valor : null;
    }

    public class MutableCreationExtras : CreationExtras
    {
        public void Set(object key, Java.Lang.Object value) => Valores[key] = value;
    }
}
