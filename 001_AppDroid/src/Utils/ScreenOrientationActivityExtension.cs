/*
 * Locks an activity to its current orientation family, or releases it so the sensor decides again.
 */
using Android.App;
using Android.Content.PM;
using Android.Content.Res;

namespace App.Droid.Utils
{
    public static class ScreenOrientationActivityExtension
    {
        public static void BloquearOrientacao(this Activity activity)
        {
            // Portrait allows normal and upside-down portrait by sensor; any other orientation,
            // including undefined, picks landscape in either direction.
            if (activity.Resources.Configuration.Orientation == Orientation.Portrait)
            {
                activity.RequestedOrientation = ScreenOrientation.SensorPortrait;
            }
            else
            {
                activity.RequestedOrientation = ScreenOrientation.SensorLandscape;
            }
        }

        public static void LiberarOrientacao(this Activity activity)
        {
            // Sensor lets the device sensor choose among all four orientations.
            activity.RequestedOrientation = ScreenOrientation.Sensor;
        }
    }
}
