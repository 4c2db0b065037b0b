/*
 * ZXing's scanner activity, registered with its own theme and handling orientation and keyboard
 * changes itself.
 */
using Android.App;
using ZXing.Mobile;
using Android.Content.PM;

namespace App.Droid.Camera
{
    [Activity(Label = "Scanner", ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden | ConfigChanges.ScreenLayout, Theme = "@style/CameraTheme")]
    public class CustomZxingActivity : ZxingActivity { }
}
