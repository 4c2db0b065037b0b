/*
 * Makes a view perform a click whenever it gains focus, and returns a disposable that detaches the
 * handler again.
 */
using Android.Views;
using System;
using System.Reactive.Disposables;

namespace App.Droid.Extensions
{
    public static class ViewExtensions
    {
        public static IDisposable ExecutarCliqueAoFocar(this View @this)
        {
            EventHandler<View.FocusChangeEventArgs> onFocusChange = (a, args) =>
            {
                // Impede evento ao remover foco de um View
                if (args.FocoRemovido()) return;

                @this.PerformClick();
            };

            @this.FocusChange += onFocusChange;

            return Disposable.Create(() => @this.FocusChange -= onFocusChange);
        }
    }
}
