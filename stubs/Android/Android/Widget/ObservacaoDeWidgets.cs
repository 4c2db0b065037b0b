// Stand-in for ReactiveUI's Android platform registration AndroidObservableForWidgets (ReactiveUI's MonoAndroid build):
// a two-way Bind to a TextView's Text hears the user's typing through TextChanged, as on Android. Only the Text of a
// TextView, the one widget property the app binds; registered by the host at start (Dispositivo.Iniciar).
using System;
using System.Linq.Expressions;
using System.Reactive.Linq;
using Android.Text;
using ReactiveUI;

namespace Android.Widget
{
    internal sealed class ObservacaoDeWidgets : ICreatesObservableForProperty
    {
        public int GetAffinityForObject(Type type, string propertyName, bool beforeChanged = false) =>
            !beforeChanged && propertyName == nameof(TextView.Text) && typeof(TextView).IsAssignableFrom(type) ? 5 : 0;

        public IObservable<IObservedChange<object, object>> GetNotificationForProperty(object sender, Expression expression,
            string propertyName, bool beforeChanged = false, bool suppressWarnings = false)
        {
            var texto = (TextView)sender;
            return Observable.FromEventPattern<TextChangedEventArgs>(h => texto.TextChanged += h, h => texto.TextChanged -= h)
                .Select(_ => (IObservedChange<object, object>)new ObservedChange<object, object>(sender, expression, default));
        }
    }
}
