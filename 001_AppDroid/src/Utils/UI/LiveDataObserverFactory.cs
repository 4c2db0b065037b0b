/*
 * Builds LiveDataObserver instances that pair a typed callback with a converter from the raw Java
 * value LiveData delivers. View models can then observe untyped LiveData with typed actions.
 */
using AndroidX.Lifecycle;
using Java.Lang;

namespace App.Droid.Utils.UI;

public static class LiveDataObserverFactory
{
    public static LiveDataObserver<bool> CreateBooleanObserver(Action<bool> onChanged)
    {
        return new LiveDataObserver<bool>(onChanged,
            Convert.ToBoolean
        );
    }

    public static LiveDataObserver<string> CreateStringObserver(Action<string> onChanged)
    {
        return new LiveDataObserver<string>(onChanged,
            Convert.ToString
        );
    }

    public static LiveDataObserver<int> CreateIntObserver(Action<int> onChanged)
    {
        return new LiveDataObserver<int>(onChanged,
            Convert.ToInt32
        );
    }

    /// <summary>
    /// Extrai o valor de `Value` do objeto `LiveDataHolder`.
    /// O objetivo é desacoplar a ViewModel dos `LiveDatas`.
    /// </summary>
    public static LiveDataObserver<T> CreateLiveDataHolderObserver<T>(Action<T> onChanged)
    {
        // The cast throws InvalidCastException if the LiveData holds anything other than a
        // LiveDataHolder<T> of the same T.
        return new LiveDataObserver<T>(onChanged,
            javaObject => ((LiveDataHolder<T>)javaObject).Value
        );
    }
}
