// Stand-in for Java.Util.Locale (Mono.Android): a language and country, the device's default from the current culture.
using System.Globalization;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public Locale(string language) : this(language, "") { }
        public Locale(string language, string country)
        {
            Language = language ?? "";
            Country = country ?? "";
        }

        public string Language { get; }
        public string Country { get; }

        public static Locale Default
        {
            get
            {
                var c = CultureInfo.CurrentCulture;
                // Reads the .NET current culture, not the JVM default as Mono.Android does;
                // "zh-Hans-CN" gives country "Hans".
                var partes = c.Name.Split('-');
                return new Locale(partes[0], partes.Length > 1 ? partes[1] : "");
            }
        }

        public static Locale Us { get; } = new Locale("en", "US");

        public string ToLanguageTag() => Country.Length > 0 ? Language + "-" + Country : Language;
        public override string ToString() => Country.Length > 0 ? Language + "_" + Country : Language;
    }
}
