/*
 * A round image container that inflates circle_image_view into itself. It shows the image drawable
 * from XML or, when there is none, the placeholder. The constructors call Inicializacao, which
 * reads the CircularView attributes and then calls IniciarView to find iv_image. SetImageResource
 * and SetImageDrawable act on that ImageView, so they depend on IniciarView having run.
 */
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.ConstraintLayout.Widget;

namespace App.Droid.Utils.Componentes
{
    public class CircleImageView : ConstraintLayout
    {
        ImageView _ivImage;
        Drawable _placeholder;
        Drawable _image;

        void Inicializacao(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                var styledAttrs = context.ObtainStyledAttributes(attrs, Resource.Styleable.CircularView, 0, 0);
                _placeholder = styledAttrs.GetDrawable(Resource.Styleable.CircularView_placeholder);
                _image = styledAttrs.GetDrawable(Resource.Styleable.CircularView_image);
                styledAttrs.Recycle();
            }

            IniciarView(context);
        }

        void IniciarView(Context context)
        {
            (context.GetSystemService("layout_inflater") as LayoutInflater)?.Inflate(Resource.Layout.circle_image_view, this);

            // The inflated layout must provide iv_image, because the result is used on the next
            // line without a check.
            _ivImage = FindViewById<ImageView>(Resource.Id.iv_image);
            // The image attribute wins; the placeholder shows only when the image is null. If both
            // are null, the ImageView is empty.
            _ivImage.SetImageDrawable(_image ?? _placeholder);
        }

        /// <summary>
        /// Used when wrapping an existing Java object. No inflation happens here, so _ivImage stays
        /// null.
        /// </summary>
        protected CircleImageView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        
        public CircleImageView(Context context) : base(context)
        {
            Inicializacao(context);
        }

        public CircleImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Inicializacao(context, attrs);
        }

        public CircleImageView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Inicializacao(context, attrs);
        }

        public CircleImageView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Inicializacao(context, attrs);
        }

        public void SetImageResource([DrawableRes] int imageId)
        {
            // Only the ImageView changes; _image keeps whatever drawable it held before.
            _ivImage.SetImageResource(imageId);
        }

        public void SetImageDrawable(Drawable drawable)
        {
            // Keeps _image in step with what is shown.
            _image = drawable;
            _ivImage.SetImageDrawable(drawable);
        }
    }
}
