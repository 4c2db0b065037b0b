/*
 * An uncaught-exception handler that stores the crash time for AppRater and then passes the
 * exception on to the handler it replaced.
 */
using System;
using Android.Content;
using Java.Lang;
using Thread = Java.Lang.Thread;

namespace App.Droid.Utils.UI.AppRater
{
    public class ExceptionHandler : Java.Lang.Object, Thread.IUncaughtExceptionHandler
    {
        readonly Thread.IUncaughtExceptionHandler _defaultExceptionHandler;
        readonly ISharedPreferences _preferences;

        public ExceptionHandler(Thread.IUncaughtExceptionHandler uncaughtExceptionHandler, Context context)
        {
            _preferences = context.GetSharedPreferences("config_apprater", FileCreationMode.Private);
            _defaultExceptionHandler = uncaughtExceptionHandler;
        }

        public void UncaughtException(Thread thread, Throwable throwable)
        {
            // The time is stored as ticks under apprater_crashdate. Commit is synchronous, so the
            // value is written before the previous handler runs.
            _preferences
                .Edit()
                .PutLong("apprater_crashdate", DateTime.Now.Ticks)
                .Commit();

            // Passing the exception on keeps the previous handler's usual crash behavior.
            _defaultExceptionHandler.UncaughtException(thread, throwable);
        }
    }
}
