// Stand-in for AndroidX.CardView.Widget.CardView (androidx.cardview): a frame with rounded corners, elevation and a card
// background colour, kept as state.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace AndroidX.CardView.Widget
{
    public class CardView : FrameLayout
    {
        public CardView(Context context) : base(context) { }
        public CardView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var cor = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "cardBackgroundColor");
            if (!string.IsNullOrEmpty(cor) && Android.Host.Recursos.Resolver(cor) is string c && c.StartsWith("#"))
                CardBackgroundColor = ColorStateList.ValueOf(Color.ParseColor(c));
            var elevacao = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "cardElevation");
            if (!string.IsNullOrEmpty(elevacao)) CardElevation = AtributosXml.Dimensao(context, elevacao);
            var raio = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "cardCornerRadius");
            if (!string.IsNullOrEmpty(raio)) Radius = AtributosXml.Dimensao(context, raio);
        }
        /// <summary>
        /// defStyleAttr is ignored here, unlike in the real CardView.
        /// </summary>
        public CardView(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected CardView(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual float CardElevation { get; set; }
        public float MaxCardElevation { get; set; }
        public virtual float Radius { get; set; }
        /// <summary>
        /// This is white under any theme; the real CardView picks a light or dark default from the
        /// theme's background.
        /// </summary>
        public ColorStateList CardBackgroundColor { get; private set; } = ColorStateList.ValueOf(Color.White);
        public bool UseCompatPadding { get; set; }
        public bool PreventCornerOverlap { get; set; } = true;
        public int ContentPaddingLeft { get; private set; }
        public int ContentPaddingTop { get; private set; }
        public int ContentPaddingRight { get; private set; }
        public int ContentPaddingBottom { get; private set; }

        public virtual void SetCardBackgroundColor(int color) => CardBackgroundColor = ColorStateList.ValueOf(new Color(color));
        public virtual void SetCardBackgroundColor(ColorStateList color) => CardBackgroundColor = color ?? ColorStateList.ValueOf(Color.Transparent);

        /// <summary>
        /// The values are only stored; the real CardView also applies them as inner padding.
        /// </summary>
        public void SetContentPadding(int left, int top, int right, int bottom)
        {
            ContentPaddingLeft = left; ContentPaddingTop = top; ContentPaddingRight = right; ContentPaddingBottom = bottom;
        }
    }
}
