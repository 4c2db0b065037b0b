/*
 * Builds a 24-hour time picker dialog preset to a given time. The chosen hour and minute are
 * passed on as a TimeSpan with zero seconds. Also updates an existing dialog from a TimeSpan.
 */
using Android.App;
using Android.Content;
using System;

namespace App.Droid.Extensions
{
    public static class TimePickerDialogExtensions
    {
        public static TimePickerDialog Make(Context context, Action<TimeSpan> callback, TimeSpan? selecaoInicial = null)
        {
            // DateTime.Today is midnight, so the default preset is 00:00, not the current time.
            selecaoInicial = selecaoInicial ?? DateTime.Today.TimeOfDay;

            return new TimePickerDialog(context, (_, args) => callback(new TimeSpan(args.HourOfDay, args.Minute, 0)), selecaoInicial.Value.Hours, selecaoInicial.Value.Minutes, true);
        }

        public static void UpdateTime(this TimePickerDialog @this, TimeSpan timeSpan)
        {
            @this.UpdateTime(timeSpan.Hours, timeSpan.Minutes);
        }
    }
}
