// Stand-in for AndroidX.Interpolator.View.Animation (androidx.interpolator): the Material motion curves (cubic
// Bézier look-up), as time interpolators.
using System;
using Android.Views.Animations;

namespace AndroidX.Interpolator.View.Animation
{
    /// <summary>
    /// androidx reads each curve from a fixed table of samples; this stub solves the Bézier on each
    /// call, so outputs may differ slightly.
    /// </summary>
    public abstract class LookupTableInterpolator : Java.Lang.Object, IInterpolator
    {
        readonly float x1, y1, x2, y2;

        protected LookupTableInterpolator(float x1, float y1, float x2, float y2) { this.x1 = x1; this.y1 = y1; this.x2 = x2; this.y2 = y2; }

        // The cubic Bézier (0,0)-(x1,y1)-(x2,y2)-(1,1): finds t for x by bisection and gives y(t).
        public float GetInterpolation(float input)
        {
            if (input <= 0f) return 0f;
            if (input >= 1f) return 1f;
            double a = 0, b = 1, t = input;
            for (int i = 0; i < 30; i++)
            {
                t = (a + b) / 2;
                if (Curva(t, x1, x2) < input) a = t; else b = t;
            }
            return (float)Curva(t, y1, y2);
        }

        static double Curva(double t, double p1, double p2) => 3 * (1 - t) * (1 - t) * t * p1 + 3 * (1 - t) * t * t * p2 + t * t * t;
    }

    public class FastOutLinearInInterpolator : LookupTableInterpolator
    {
        public FastOutLinearInInterpolator() : base(0.4f, 0f, 1f, 1f) { }
    }

    public class FastOutSlowInInterpolator : LookupTableInterpolator
    {
        public FastOutSlowInInterpolator() : base(0.4f, 0f, 0.2f, 1f) { }
    }

    public class LinearOutSlowInInterpolator : LookupTableInterpolator
    {
        public LinearOutSlowInInterpolator() : base(0f, 0f, 0.2f, 1f) { }
    }
}
