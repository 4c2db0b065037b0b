/*
 * Screen shell that only sets its content to activity_limite_credito. Declaring keyboard-hidden
 * and orientation changes as handled keeps Android from recreating the activity when the device
 * rotates.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Views;
using AndroidX.AppCompat.Widget;
using App.Droid.Utils;
using App.Droid.Utils.Componentes;
using AndroidX.AppCompat.App;

namespace App.Droid.Clientes.LimiteDeCredito
{
    [Activity(Label = "Limites de crédito", ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation)]
    public class LimiteCreditoActivity : AppCompatActivity
    {
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetContentView(Resource.Layout.activity_limite_credito);
        }
    }
}
