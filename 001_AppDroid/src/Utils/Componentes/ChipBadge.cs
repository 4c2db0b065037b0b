/*
 * A compound chip view that inflates chip_badge into itself and fills its TextView from XML
 * attributes for the text, the text color and the background. Every public constructor goes
 * through Inicializacao. Inicializacao first reads the styled attributes, when they are given, and
 * then calls IniciarView, so the fields are set before the children are built. The JNI-handle
 * constructor does neither step, so a view created that way has no inflated children.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.View;
using App.Droid.Extensions;
using JetBrains.Annotations;

namespace App.Droid.Utils.Componentes
{
    public class ChipBadge : ConstraintLayout
    {
        /// <summary>
        /// Stays null until IniciarView finds tv_textoChip in the inflated layout.
        /// </summary>
        TextView? _tvTextoChip;
        string? _textoChip;
        Android.Graphics.Color _textoCor;
        Drawable? _background;

        void Inicializacao(Context context, IAttributeSet? attrs = null)
        {
            if (attrs is not null)
            {
                var styledAttrs = context.ObtainStyledAttributes(attrs, Resource.Styleable.ChipBadgeView, 0, 0);
                // A missing text attribute gives an empty string instead of null. When no attrs
                // are passed, the field stays null.
                _textoChip = styledAttrs.GetString(Resource.Styleable.ChipBadgeView_badge_texto) ?? string.Empty;
                // When the attribute is absent, the color resolved from core_ced4da through
                // ObterCor is used.
                _textoCor = styledAttrs.GetColor(Resource.Styleable.ChipBadgeView_badge_cor_texto, context.ObterCor(Resource.Color.core_ced4da));
                _background = styledAttrs.GetDrawable(Resource.Styleable.ChipBadgeView_android_background);

                // The TypedArray is recycled once all three values are read and must not be used
                // after this.
                styledAttrs.Recycle();
            }

            IniciarView(context);
        }

        void IniciarView(Context context)
        {
            var inflater = context.GetSystemService("layout_inflater") as LayoutInflater;
            inflater?.Inflate(Resource.Layout.chip_badge, this);

            // Applied even when null, for example with no attrs or no android:background, which
            // leaves the view without a background.
            ViewCompat.SetBackground(this, _background);

            _tvTextoChip = FindViewById<TextView>(Resource.Id.tv_textoChip);
            // If the layout has no tv_textoChip, the text and the color are left unset.
            if (_tvTextoChip is null)
            {
                return;
            }

            _tvTextoChip.Text = _textoChip;

            // Transparent is treated as "not set", so the text color from the layout stays.
            if (_textoCor != Android.Graphics.Color.Transparent)
            {
                _tvTextoChip.SetTextColor(_textoCor);
            }
        }

        /// <summary>
        /// This constructor wraps an existing Java object. It skips Inicializacao, so nothing is
        /// inflated.
        /// </summary>
        protected ChipBadge(
            nint javaReference
            , JniHandleOwnership transfer
        ) : base(
            javaReference
            , transfer
        )
        {
        }

        public ChipBadge(
            [NotNull] Context context
        ) : base(
            context
        )
        {
            Inicializacao(context);
        }

        public ChipBadge(
            [NotNull] Context context
            , IAttributeSet attrs
        ) : base(
            context
            , attrs
        )
        {
            Inicializacao(context, attrs);
        }

        public ChipBadge(
            [NotNull] Context context
            , IAttributeSet attrs
            , int defStyleAttr
        ) : base(
            context
            , attrs
            , defStyleAttr
        )
        {
            Inicializacao(context, attrs);
        }

        public ChipBadge(
            [NotNull] Context context
            , IAttributeSet attrs
            , int defStyleAttr
            , int defStyleRes
        ) : base(
            context
            , attrs
            , defStyleAttr
            , defStyleRes
        )
        {
            Inicializacao(context, attrs);
        }
    }
}
