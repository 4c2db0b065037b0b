// Stand-in for Android.Content.Res.Configuration and Orientation (Mono.Android): the device's configuration (portrait phone).
using Java.Util;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3
    }

    public class Configuration : Java.Lang.Object
    {
        public Configuration() { }
        public Configuration(Configuration o) { SetTo(o); }

        /// <summary>
        /// These defaults make a new Configuration describe a portrait phone screen; Android's
        /// constructor leaves orientation and the screen sizes undefined.
        /// </summary>
        public Orientation Orientation = Orientation.Portrait;
        public int ScreenWidthDp = 393;
        public int ScreenHeightDp = 851;
        public int SmallestScreenWidthDp = 393;
        public int DensityDpi = 440;
        public float FontScale = 1f;
        public int ScreenLayout = 2;
        public Locale Locale = Locale.Default;

        public void SetTo(Configuration o)
        {
            Orientation = o.Orientation;
            ScreenWidthDp = o.ScreenWidthDp;
            ScreenHeightDp = o.ScreenHeightDp;
            SmallestScreenWidthDp = o.SmallestScreenWidthDp;
            DensityDpi = o.DensityDpi;
            FontScale = o.FontScale;
            ScreenLayout = o.ScreenLayout;
            Locale = o.Locale;
        }

        public override string ToString() => $"{{{FontScale} {Locale} sw{SmallestScreenWidthDp}dp w{ScreenWidthDp}dp h{ScreenHeightDp}dp {DensityDpi}dpi {(Orientation == Orientation.Portrait ? "port" : "land")}}}";
    }
}
