// Stand-in for Android.OS.Build and BuildVersionCodes (Mono.Android): the device runs Android 14 (API 34).
namespace Android.OS
{
    public static class Build
    {
        /// <summary>
        /// These are consts here, so they are compiled into calling code; in Mono.Android they are
        /// static properties read from the device.
        /// </summary>
        public const string Manufacturer = "Google";
        public const string Brand = "google";
        public const string Model = "Pixel 7";
        public const string Device = "panther";
        public const string Product = "panther";
        public const string Hardware = "panther";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt => BuildVersionCodes.UpsideDownCake;
            public static string Release => "14";
            public static string Codename => "REL";
        }
    }

    public enum BuildVersionCodes
    {
        Base = 1,
        Base11 = 2,
        Cupcake = 3,
        Donut = 4,
        Eclair = 5,
        Eclair01 = 6,
        EclairMr1 = 7,
        Froyo = 8,
        Gingerbread = 9,
        GingerbreadMr1 = 10,
        Honeycomb = 11,
        HoneycombMr1 = 12,
        HoneycombMr2 = 13,
        IceCreamSandwich = 14,
        IceCreamSandwichMr1 = 15,
        JellyBean = 16,
        JellyBeanMr1 = 17,
        JellyBeanMr2 = 18,
        Kitkat = 19,
        KitkatWatch = 20,
        Lollipop = 21,
        LollipopMr1 = 22,
        M = 23,
        N = 24,
        NMr1 = 25,
        O = 26,
        OMr1 = 27,
        P = 28,
        Q = 29,
        R = 30,
        S = 31,
        SV2 = 32,
        Tiramisu = 33,
        UpsideDownCake = 34,
        CurDevelopment = 10000
    }
}
