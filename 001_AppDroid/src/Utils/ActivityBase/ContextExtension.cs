/*
 * Returns the NavController of the NavHostFragment with the given id, or null when no fragment has
 * that id or that fragment is not a NavHostFragment.
 */
using AndroidX.Fragment.App;
using AndroidX.Navigation;
using AndroidX.Navigation.Fragment;

namespace App.Droid.Utils.ActivityBase
{
    public static class ContextExtension
    {
        public static NavController ObterNavController(this FragmentActivity ctx, int frameLayoutId = Resource.Id.nav_host_fragment)
            {
                return (ctx.SupportFragmentManager.FindFragmentById(frameLayoutId) as NavHostFragment)?.NavController;
            }
    }
}
