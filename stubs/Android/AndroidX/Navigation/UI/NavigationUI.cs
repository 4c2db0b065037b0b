// Stand-in for AndroidX.Navigation.UI.NavigationUI (androidx.navigation.ui): the action bar follows the current
// destination (its label as title) and up goes back in the controller.
using AndroidX.AppCompat.App;

namespace AndroidX.Navigation.UI
{
    public sealed class NavigationUI : Java.Lang.Object
    {
        NavigationUI() { }

        public static void SetupActionBarWithNavController(AppCompatActivity activity, NavController navController) =>
            navController.AddOnDestinationChangedListener(new Titulo(activity));

        /// <summary>
        /// openableLayout is ignored; the library opens that drawer when up is pressed on a
        /// top-level destination.
        /// </summary>
        public static bool NavigateUp(NavController navController, AndroidX.DrawerLayout.Widget.DrawerLayout openableLayout) => navController.NavigateUp();

        sealed class Titulo : Java.Lang.Object, NavController.IOnDestinationChangedListener
        {
            readonly AppCompatActivity atividade;
            public Titulo(AppCompatActivity atividade) { this.atividade = atividade; }

            public void OnDestinationChanged(NavController controller, NavDestination destination, Android.OS.Bundle arguments)
            {
                if (destination.Label != null && atividade.SupportActionBar != null) atividade.SupportActionBar.Title = destination.Label;
                atividade.SupportActionBar?.SetDisplayHomeAsUpEnabled(controller.PreviousDestination != null);
            }
        }
    }
}
