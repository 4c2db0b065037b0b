using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using App.Droid.Menu;

namespace App.Droid.Indicadores
{
    /// <summary>
    /// Drawer screen that hosts the online indicators page (IndicadoresOnlineFragment).
    /// </summary>
    [Activity(Label = "Indicadores",
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    public class IndicadoresOnlineActivity : DrawerActivity
    {
        public IndicadoresOnlineActivity() : base(ViewStates.Gone)
        {
        }

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // On recreation the fragment manager restores the fragment already attached.
            if (savedInstanceState != null)
                return;

            SupportFragmentManager
                .BeginTransaction()
                .Replace(Resource.Id.contentFrame, new IndicadoresOnlineFragment())
                .Commit();
        }
    }
}
