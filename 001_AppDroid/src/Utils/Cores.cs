/*
 * A palette of named colors kept as static fields for use from code.
 */
using Android.Graphics;

namespace App.Droid.Utils {
    /// <summary>
    /// The fields are public static and not readonly, so assigning one changes it for every reader.
    /// Color is a struct, so each read gives a copy, and changing that copy leaves the field
    /// untouched.
    /// </summary>
    public class Cores {

        /// <summary>
        /// The three-argument constructor sets alpha to 255, so every color here is opaque.
        /// </summary>
        public static Android.Graphics.Color PeltaroRoxo800 = new Android.Graphics.Color(r: 96, g: 59, b: 140);
        public static Android.Graphics.Color CoolBlue = new Android.Graphics.Color(r: 1, g: 146, b: 246);
        public static Android.Graphics.Color ScienceBlue = new Android.Graphics.Color(r: 0, g: 112, b: 210);
        public static Android.Graphics.Color Endeavour = new Android.Graphics.Color(r: 0, g: 95, b: 178);
        public static Android.Graphics.Color MidnightBlue = new Android.Graphics.Color(r: 0, g: 57, b: 107);
        public static Android.Graphics.Color KashmirBlue = new Android.Graphics.Color(r: 79, g: 106, b: 146);
        public static Android.Graphics.Color RockBlue = new Android.Graphics.Color(r: 167, g: 184, b: 209);
        public static Android.Graphics.Color PigeonPost = new Android.Graphics.Color(r: 207, g: 215, b: 230);
        public static Android.Graphics.Color AthensGray = new Android.Graphics.Color(r: 238, g: 241, b: 246);
        public static Android.Graphics.Color Alto = new Android.Graphics.Color(r: 214, g: 214, b: 214);
        public static Android.Graphics.Color Gallery = new Android.Graphics.Color(r: 234, g: 234, b: 234);
        public static Android.Graphics.Color WildSand = new Android.Graphics.Color(r: 244, g: 244, b: 244);
        public static Android.Graphics.Color Alabaster = new Android.Graphics.Color(r: 248, g: 248, b: 248);
        /// <summary>
        /// Pure white, the same value as Android.Graphics.Color.White.
        /// </summary>
        public static Android.Graphics.Color White = new Android.Graphics.Color(r: 255, g: 255, b: 255);
        public static Android.Graphics.Color VistaBlue = new Android.Graphics.Color(r: 100, g: 204, b: 154);
        public static Android.Graphics.Color AlgaeGreen = new Android.Graphics.Color(r: 131, g: 221, b: 167);
        public static Android.Graphics.Color CaribbeanGreen = new Android.Graphics.Color(r: 12, g: 237, b: 179);
        public static Android.Graphics.Color MintGreen = new Android.Graphics.Color(r: 176, g: 249, b: 160);
        public static Android.Graphics.Color Jaffa = new Android.Graphics.Color(r: 232, g: 125, b: 52);
        public static Android.Graphics.Color SandyBrown = new Android.Graphics.Color(r: 244, g: 156, b: 96);
        public static Android.Graphics.Color Porsche = new Android.Graphics.Color(r: 232, g: 177, b: 105);
        public static Android.Graphics.Color NewOrleans = new Android.Graphics.Color(r: 245, g: 219, b: 163);
        public static Android.Graphics.Color SunsetOrange = new Android.Graphics.Color(r: 247, g: 94, b: 94);
        public static Android.Graphics.Color Geraldine = new Android.Graphics.Color(r: 244, g: 122, b: 122);
        public static Android.Graphics.Color CornflowerLilac = new Android.Graphics.Color(r: 255, g: 151, b: 148);
        public static Android.Graphics.Color YourPink = new Android.Graphics.Color(r: 255, g: 200, b: 194);
        public static Android.Graphics.Color MineShaft = new Android.Graphics.Color(r: 59, g: 59, b: 59);
        public static Android.Graphics.Color Raven = new Android.Graphics.Color(r: 117, g: 126, b: 139);
        public static Android.Graphics.Color Bombay = new Android.Graphics.Color(r: 177, g: 181, b: 188);
        public static Android.Graphics.Color Sail = new Android.Graphics.Color(r: 179, g: 223, b: 252);
        public static Android.Graphics.Color StarDust = new Android.Graphics.Color(r: 160, g: 160, b: 160);
        /// <summary>
        /// This has the same RGB values as MineShaft, so the two are interchangeable.
        /// </summary>
        public static Android.Graphics.Color FuscousGray = new Android.Graphics.Color(r: 59, g: 59, b: 59);

    }
}
