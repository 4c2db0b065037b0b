using Android.OS;
using Android.Views;
using Fragment = AndroidX.Fragment.App.Fragment;

namespace App.Droid.Views
{
    /// <summary>
    /// The offline notice that WebViewActivity declares in its layout (semInternetFragment) and shows in place of the page.
    /// </summary>
    public class SemInternetFragment : Fragment
    {
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            => inflater.Inflate(Resource.Layout.fragment_sem_internet, container, false);
    }
}
