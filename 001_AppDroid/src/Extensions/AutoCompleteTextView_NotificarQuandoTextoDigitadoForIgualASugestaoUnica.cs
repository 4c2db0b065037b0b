/*
 * Turns a focus-loss condition into an observable stream. When the field loses focus while its
 * adapter holds exactly one suggestion, and the caller's comparer accepts the typed text against
 * that suggestion, the suggestion is pushed to subscribers.
 */
using Android.Views;
using Android.Widget;
using System;
using System.Reactive.Subjects;

namespace App.Droid.Extensions
{
    public static class AutoCompleteTextView_NotificarQuandoTextoDigitadoForIgualASugestaoUnica
    {
        public static IObservable<Java.Lang.Object> NotificarQuandoTextoDigitadoForIgualASugestaoUnica(this AutoCompleteTextView @this, Func<string, string, bool> compararTestoComASugestaoUnica)
        {
            // The subject is never completed and the focus handler is never removed, so
            // subscribers keep receiving values for as long as the view raises focus events.
            var subject = new Subject<Java.Lang.Object>();

            @this.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    return;
                }

                var viewSender = (AutoCompleteTextView)sender;
                // Zero or several suggestions are ambiguous, so nothing is emitted. For example, a
                // Count of 3 returns here.
                if (viewSender.Adapter.Count != 1)
                {
                    return;
                }

                var sugestao = viewSender.Adapter.GetItem(0);
                // The comparer receives the suggestion's text first and the typed text second.
                if (!compararTestoComASugestaoUnica(sugestao.ToString(), viewSender.Text))
                {
                    return;
                }

                subject.OnNext(sugestao);
            };

            return subject;
        }
    }
}
