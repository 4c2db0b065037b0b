/*
 * Lets an activity or fragment register for the start-activity-for-result contract and receive the
 * returned intent and result code through a plain .NET delegate. Both public overloads build the
 * same Java callback object, subscribe the delegate to its event and hand it to
 * RegisterForActivityResult. The returned launcher is what callers later launch. When a result
 * arrives, the callback casts it to ActivityResult and raises the event with its data intent and
 * its ResultCode cast to Result.
 */
using System;
using Android.App;
using Android.Content;
using AndroidX.Activity.Result;
using AndroidX.Activity.Result.Contract;
using AndroidX.AppCompat.App;
using AndroidX.Fragment.App;
using Java.Lang;

namespace App.Droid.Utils
{
    public static class ActivityResultLauncherExtensions
    {
        /// <summary>
        /// AndroidX accepts this registration only before the activity reaches the started state,
        /// so it belongs in creation code.
        /// </summary>
        public static ActivityResultLauncher RegistrarCallbackActivityResultLauncher(this AppCompatActivity activity, Action<Intent, Result> callback)
        {
            return activity.RegisterForActivityResult(new ActivityResultContracts.StartActivityForResult(),
                CriarActivityResultCallback(callback));
        }

        public static ActivityResultLauncher RegistrarCallbackActivityResultLauncher(this AndroidX.Fragment.App.Fragment fragment, Action<Intent, Result> callback)
        {
            return fragment.RegisterForActivityResult(new ActivityResultContracts.StartActivityForResult(),
                                                      CriarActivityResultCallback(callback));
        }

        private static ActivityResultCallback CriarActivityResultCallback(Action<Intent, Result> callback)
        {
            ActivityResultCallback activityResultCallback = new ActivityResultCallback();
            activityResultCallback.OnActionResult += callback;

            return activityResultCallback;
        }

        private class ActivityResultCallback : Java.Lang.Object, IActivityResultCallback
        {
            public event Action<Intent, Result> OnActionResult;

            public void OnActivityResult(Java.Lang.Object obj)
            {
                // A null result is dropped without invoking the delegate.
                if (obj is null) return;

                var result = (AndroidX.Activity.Result.ActivityResult) obj;
                var intent = result.Data;
                
                // Data can be null when the launched screen finishes without setting a result
                // intent, so handlers must accept a null intent.
                OnActionResult?.Invoke(intent, (Result)result.ResultCode);
            }
        }
    }
}
