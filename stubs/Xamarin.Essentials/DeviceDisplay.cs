// Stand-in for Xamarin.Essentials.DeviceDisplay (Android): the device's screen, from its display metrics and configuration.
using Android.Content.Res;

namespace Xamarin.Essentials
{
    public enum DisplayOrientation { Unknown = 0, Portrait = 1, Landscape = 2 }

    public enum DisplayRotation { Unknown = 0, Rotation0 = 1, Rotation90 = 2, Rotation180 = 3, Rotation270 = 4 }

    public readonly struct DisplayInfo
    {
        public DisplayInfo(double width, double height, double density, DisplayOrientation orientation, DisplayRotation rotation)
        {
            Width = width;
            Height = height;
            Density = density;
            Orientation = orientation;
            Rotation = rotation;
        }

        public double Width { get; }
        public double Height { get; }
        public double Density { get; }
        public DisplayOrientation Orientation { get; }
        public DisplayRotation Rotation { get; }

        public override string ToString() => $"Height: {Height}, Width: {Width}, Density: {Density}, Orientation: {Orientation}, Rotation: {Rotation}";
    }

    public static class DeviceDisplay
    {
        /// <summary>
        /// This only stores the value, whereas Xamarin.Essentials sets the window's keep-screen-on
        /// flag.
        /// </summary>
        public static bool KeepScreenOn { get; set; }

        public static DisplayInfo MainDisplayInfo
        {
            get
            {
                var recursos = Resources.System;
                var metricas = recursos.DisplayMetrics;
                var retrato = recursos.Configuration.Orientation != Android.Content.Res.Orientation.Landscape;
                // Rotation is always Rotation0 here, whereas Xamarin.Essentials reads the
                // display's actual rotation.
                return new DisplayInfo(metricas.WidthPixels, metricas.HeightPixels, metricas.Density,
                    retrato ? DisplayOrientation.Portrait : DisplayOrientation.Landscape, DisplayRotation.Rotation0);
            }
        }
    }
}
