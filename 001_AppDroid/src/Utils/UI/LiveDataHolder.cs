#nullable enable
using AndroidX.Lifecycle;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Utils.UI
{
    /// <summary>
    /// Wrapper para guardar qualquer tipo do c# dentro do android.
    /// </summary>
    public class LiveDataHolder<T> : Object
    {
        public LiveDataHolder(T value)
        {
            Value = value;
        }

        public T Value { get; }
    }
}
