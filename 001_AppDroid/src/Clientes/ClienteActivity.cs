/*
 * Hosts the client navigation graph and starts it at the destination ID passed in the intent under
 * StartViewId, so the caller decides which screen opens first; without a non-zero ID the activity
 * closes immediately.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using AndroidX.Navigation.Fragment;

namespace App.Droid.Clientes
{
    [Activity(Label = "Clientes", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class ClienteActivity: AppCompatActivity
    {
        /// <summary>
        /// Intent extra key whose value must be a destination ID inside nav_graph_cliente.
        /// </summary>
        public static string StartViewId = "START_VIEW_ID";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_cliente);
            
            ConfigurarToolbar();
            ConfigurarNavegacao();
        }

        private void ConfigurarToolbar()
        {
            Toolbar toolbar = FindViewById<Toolbar>(Resource.Id.toolbar);
            // Layouts without a toolbar skip the action bar setup.
            if (toolbar == null) {
                return;
            }
            SetSupportActionBar(toolbar);
            SupportActionBar?.SetDisplayHomeAsUpEnabled(true);
        }

        private void ConfigurarNavegacao()
        {
            var startViewId = Intent.GetIntExtra(StartViewId, 0);
            // GetIntExtra returns the default 0 when the extra is missing, so the activity
            // finishes instead of showing an empty host.
            if (startViewId == 0) {
                Finish();
                return;
            }
            var navHostFragment = (NavHostFragment) SupportFragmentManager.FindFragmentById(Resource.Id.nav_host_fragment);
            var navGraph = navHostFragment.NavController.NavInflater.Inflate(Resource.Navigation.nav_graph_cliente);
            var navController = navHostFragment.NavController;
            // The start destination is changed on the inflated graph before it is assigned,
            // because assigning the graph to the controller is what opens its start destination.
            navGraph.StartDestination = startViewId;
            navController.Graph = navGraph;
        }
    }
}
