// Stand-in for Android.Views.Animations.AnimationUtils (Mono.Android): reads an anim XML resource (<alpha>, <translate>,
// <scale>, <set>) into an Animation.
using System;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;

namespace Android.Views.Animations
{
    public static class AnimationUtils
    {
        public static long CurrentAnimationTimeMillis() => Environment.TickCount64;

        public static Animation LoadAnimation(Context context, int id)
        {
            var xml = Android.Host.Recursos.Xml(id) ?? throw new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}");
            return Ler(xml);
        }

        /// <summary>
        /// The interpolator is chosen from words in the resource name, not read from its XML as in
        /// Android. accelerate_decelerate is tested first because it contains both other words, and
        /// any unmatched name gets AccelerateDecelerate.
        /// </summary>
        public static IInterpolator LoadInterpolator(Context context, int id)
        {
            var nome = Android.Host.Recursos.Nome(id) ?? "";
            if (nome.Contains("linear")) return new LinearInterpolator();
            if (nome.Contains("accelerate_decelerate")) return new AccelerateDecelerateInterpolator();
            if (nome.Contains("decelerate")) return new DecelerateInterpolator();
            if (nome.Contains("accelerate")) return new AccelerateInterpolator();
            if (nome.Contains("overshoot")) return new OvershootInterpolator();
            return new AccelerateDecelerateInterpolator();
        }

        static readonly XNamespace A = LayoutInflater.NamespaceAndroid;

        static Animation Ler(XElement e)
        {
            Animation a;
            switch (e.Name.LocalName)
            {
                case "set":
                    var set = new AnimationSet(Valor(e, "shareInterpolator") != "false");
                    foreach (var filho in e.Elements()) set.AddAnimation(Ler(filho));
                    a = set;
                    break;
                case "alpha":
                    a = new AlphaAnimation(Numero(e, "fromAlpha", 1f), Numero(e, "toAlpha", 1f));
                    break;
                case "translate":
                    a = new TranslateAnimation(Numero(e, "fromXDelta", 0), Numero(e, "toXDelta", 0), Numero(e, "fromYDelta", 0), Numero(e, "toYDelta", 0));
                    break;
                case "scale":
                    a = new ScaleAnimation(Numero(e, "fromXScale", 1f), Numero(e, "toXScale", 1f), Numero(e, "fromYScale", 1f), Numero(e, "toYScale", 1f));
                    break;
                default:
                    throw new Java.Lang.RuntimeException("Unknown animation name: " + e.Name.LocalName);
            }
            var duracao = Valor(e, "duration");
            if (duracao != null) a.Duration = long.Parse(Android.Host.Recursos.Resolver(duracao), CultureInfo.InvariantCulture);
            var atraso = Valor(e, "startOffset");
            if (atraso != null) a.StartOffset = long.Parse(Android.Host.Recursos.Resolver(atraso), CultureInfo.InvariantCulture);
            var fillAfter = Valor(e, "fillAfter");
            if (fillAfter != null) a.FillAfter = bool.Parse(fillAfter);
            var interpolador = Valor(e, "interpolator");
            if (interpolador != null) a.Interpolator = LoadInterpolator(null, Android.Host.Recursos.Referencia(interpolador));
            return a;
        }

        static string Valor(XElement e, string nome) => (string)e.Attribute(A + nome);

        // "0.5", "100%" (of the view, taken as a fraction), "50%p", "10dp"
        static float Numero(XElement e, string nome, float padrao)
        {
            var v = Valor(e, nome);
            if (v == null) return padrao;
            v = Android.Host.Recursos.Resolver(v).TrimEnd('p');
            // Percent values, with or without a trailing p, become bare fractions (50%p gives
            // 0.5). They are never multiplied by the view or parent size, whereas Android resolves
            // them against those sizes.
            if (v.EndsWith("%")) return float.Parse(v.TrimEnd('%'), CultureInfo.InvariantCulture) / 100f;
            return char.IsLetter(v[v.Length - 1]) ? Android.Host.Recursos.DimensaoDoTexto(v) : float.Parse(v, CultureInfo.InvariantCulture);
        }
    }
}
