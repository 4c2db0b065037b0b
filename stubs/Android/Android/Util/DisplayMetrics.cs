// Stand-in for Android.Util.DisplayMetrics (Mono.Android): the device screen (a 1080x2340 phone, density from Recursos).
using Android.Host;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics()
        {
            WidthPixels = 1080;
            HeightPixels = 2340;
            Density = Recursos.Densidade;
            ScaledDensity = Recursos.DensidadeDaFonte;
            DensityDpi = (Android.Util.DisplayMetricsDensity)(int)(Density * 160);
            // Xdpi and Ydpi take the density bucket's dpi, not the panel's measured dots per inch
            // as on a device.
            Xdpi = Ydpi = Density * 160;
        }

        public int WidthPixels;
        public int HeightPixels;
        public float Density;
        public float ScaledDensity;
        public DisplayMetricsDensity DensityDpi;
        public float Xdpi;
        public float Ydpi;

        public void SetTo(DisplayMetrics o)
        {
            WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Density = o.Density;
            ScaledDensity = o.ScaledDensity; DensityDpi = o.DensityDpi; Xdpi = o.Xdpi; Ydpi = o.Ydpi;
        }
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        Tv = 213,
        High = 240,
        Xhigh = 320,
        D400 = 400,
        D420 = 420,
        D440 = 440,
        Xxhigh = 480,
        Xxxhigh = 640,
        Default = 160
    }
}
