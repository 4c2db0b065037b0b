/*
 * Hosts the invoice screen in an activity that only sets the shared base layout, and is not
 * recreated for keyboard or orientation changes.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using AndroidX.AppCompat.App;

namespace App.Droid.Clientes.NotasFiscais
{
	[Activity(Label = "Notas Fiscais", ConfigurationChanges = (ConfigChanges.KeyboardHidden | ConfigChanges.Orientation))]
	public class NotaFiscalActivity : AppCompatActivity
	{
		protected override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			SetContentView(Resource.Layout.activity_base);
		}
	}
}
