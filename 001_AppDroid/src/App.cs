/*
 * Defines the Android application object, which registers itself for activity lifecycle callbacks
 * at startup. Each lifecycle transition is recorded as a Sentry breadcrumb. A static field keeps
 * the most recent created, started or resumed activity, and the shared device context is built
 * from the first activity seen. Startup also registers the alert view in Splat's locator, and a
 * static helper restarts the app at the launch screen in a fresh task.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.OS;
using AndroidX.AppCompat.App;
using Android.Runtime;
using App.Droid.Utils.Lifecycle;
using AndroidX.Lifecycle;
using Core.Infraestrutura.Inicializacao;
using Sentry;
using Splat;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Android.Content;

namespace App.Droid
{
    [Application(Debuggable = false)]
    public class App : Application, Application.IActivityLifecycleCallbacks
    {
        public static Activity ActivityAtual;

        /// <summary>
        /// Xamarin.Android needs this constructor to build the managed peer of the Java application
        /// object.
        /// </summary>
        public App(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {

        }

        public override void OnCreate()
        {
            base.OnCreate();

            // Only activity transitions after this call reach the callbacks below.
            RegisterActivityLifecycleCallbacks(this);

            AppCompatDelegate.CompatVectorFromResourcesEnabled = true;

            RegistrarDependencias();
        }

        #region IActivityLifecycleCallbacks 

        /// <summary>
        /// ActivityAtual is set here and in the Started and Resumed callbacks. Paused, Stopped and
        /// Destroyed do not reset it, so it keeps the last activity that went through one of those
        /// three.
        /// </summary>
        public void OnActivityCreated(Activity activity, Bundle savedInstanceState)
        {
            InstanciarDeviceContextSeNecessario(activity);
            ActivityAtual = activity;
            AdicionarBreadcrumb(activity.GetType().Name, "Created");
        }

        public void OnActivityDestroyed(Activity activity)
        {
            AdicionarBreadcrumb(activity.GetType().Name, "Destroyed");
        }

        public void OnActivityPaused(Activity activity)
        {
            AdicionarBreadcrumb(activity.GetType().Name, "Paused");
        }

        public void OnActivityResumed(Activity activity)
        {
            InstanciarDeviceContextSeNecessario(activity);
            ActivityAtual = activity;
            AdicionarBreadcrumb(activity.GetType().Name, "Resumed");
        }

        public void OnActivitySaveInstanceState(Activity activity, Bundle outState)
        {
            AdicionarBreadcrumb(activity.GetType().Name, "SaveInstanceState");
        }

        public void OnActivityStarted(Activity activity)
        {
            ActivityAtual = activity;
            AdicionarBreadcrumb(activity.GetType().Name, "Started");
        }

        public void OnActivityStopped(Activity activity)
        {
            AdicionarBreadcrumb(activity.GetType().Name, "Stopped");
        }

        #endregion

        #region private

        private void InstanciarDeviceContextSeNecessario(Activity activity)
        {
            // Only the first activity creates the context; later activities leave the existing one
            // in place.
            if (ApplicationEnvironment.DeviceContext == null)
            {
                ApplicationEnvironment.DeviceContext = new AndroidDeviceContext(activity);
            }
        }

        public static void ReiniciarAplicativo(Activity activity, bool mostrarOpcoes = false)
        {
            Intent mStartActivity = new Intent(activity, typeof(LaunchScreen));
            // Setting the result before Finish means a caller that started this activity for a
            // result receives Ok.
            activity.SetResult(Result.Ok);

            // NewTask together with ClearTask starts the launch screen in a new task and clears
            // the activities already there.
            mStartActivity.AddFlags(
                ActivityFlags.NewTask |
                ActivityFlags.ClearTask |
                ActivityFlags.NoAnimation |
                ActivityFlags.ClearTop);

            if (mostrarOpcoes)
            {
                mStartActivity.PutExtra("TabSelecionada", 3);
            }

            // The launch screen is started before this activity finishes.
            activity.StartActivity(mStartActivity);
            activity.Finish();
        }

        private void RegistrarDependencias()
        {
            // The lazy registration builds AlertView on the first resolve of IAlertView, and later
            // resolves reuse that same instance.
            Locator.CurrentMutable.RegisterLazySingleton(() => new AlertView(), typeof(IAlertView));
        }

        private void AdicionarBreadcrumb(string screen, string state)
        {
            var category = "ui.lifecycle";
            var type = "navigation";
            var data = new Dictionary<string, string>();
            data.Add("screen", screen);
            data.Add("state", state);

            // The message argument is null; the screen name and lifecycle state travel only in the
            // data dictionary.
            SentrySdk.AddBreadcrumb(null, category, type, data);
        }

        #endregion
    }
}
