/*
 * Builds a date picker dialog preset to a given date, or to today if none is given, and passes the
 * picked date to the callback.
 */
using Android.App;
using Android.Content;
using System;

namespace App.Droid.Extensions
{
    public static class DatePickerDialogExtensions
    {
        public static DatePickerDialog Make(Context context, Action<DateTime> callback, DateTime? selecaoInicial = null)
        {
            selecaoInicial = selecaoInicial ?? DateTime.Today;

            // Android months are zero-based, so 15 March is passed as month 2.
            return new DatePickerDialog(context, (_, args) => callback(args.Date), selecaoInicial.Value.Year, selecaoInicial.Value.Month - 1, selecaoInicial.Value.Day);
        }
    }
}
