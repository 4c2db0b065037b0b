// Stand-in for Android.Util.TypedValue and ComplexUnitType (Mono.Android): a resolved resource value and unit conversion.
using Android.Runtime;

namespace Android.Util
{
    public enum ComplexUnitType
    {
        Px = 0,
        Dip = 1,
        Sp = 2,
        Pt = 3,
        In = 4,
        Mm = 5
    }

    public enum DataType
    {
        Null = 0,
        Reference = 1,
        Attribute = 2,
        String = 3,
        Float = 4,
        Dimension = 5,
        Fraction = 6,
        IntDec = 16,
        IntHex = 17,
        IntBoolean = 18,
        IntColorArgb8 = 28
    }

    public class TypedValue : Java.Lang.Object
    {
        public TypedValue() { }

        public DataType Type;
        public int Data;
        public int ResourceId;
        public string String;
        public float FloatValue;

        public Java.Lang.ICharSequence CoerceToString() => String == null ? null : new Java.Lang.String(String);

        /// <summary>
        /// Returns FloatValue as stored and ignores metrics and Data, while Android's getDimension
        /// decodes the complex value in Data and scales it by its unit.
        /// </summary>
        public float GetDimension(DisplayMetrics metrics) => FloatValue;

        public static float ApplyDimension([GeneratedEnum] ComplexUnitType unit, float value, DisplayMetrics metrics)
        {
            switch (unit)
            {
                case ComplexUnitType.Dip: return value * metrics.Density;
                case ComplexUnitType.Sp: return value * metrics.ScaledDensity;
                case ComplexUnitType.Pt: return value * metrics.Xdpi * (1.0f / 72);
                case ComplexUnitType.In: return value * metrics.Xdpi;
                case ComplexUnitType.Mm: return value * metrics.Xdpi * (1.0f / 25.4f);
                default: return value;
            }
        }
    }
}
