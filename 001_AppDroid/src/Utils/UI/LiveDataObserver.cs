/*
 * Adapts a LiveData observer callback to typed C#. Each Java value received in OnChanged is
 * converted by the supplied function and passed to the stored action.
 */
#nullable enable
using System;
using AndroidX.Lifecycle;
using Java.Lang;
using Object = Java.Lang.Object;

namespace App.Droid.Utils.UI
{
    public class LiveDataObserver<TValue> : Object, IObserver
    {
        private readonly Func<Object?, TValue> _converter;

        private Action<TValue>? _onChanged;

        public LiveDataObserver(Action<TValue> onChanged, Func<Object?, TValue> converter)
        {
            _onChanged = onChanged;

            // A null converter is rejected at construction with ArgumentNullException.
            _converter = converter
                         ?? throw new ArgumentNullException(
                             nameof(converter),
                             "Obrigatório passar um conversor entre objeto do java para C#");
        }

        public void OnChanged(Object? value)
        {
            _onChanged!(_converter(value));
        }
    }
}
