/*
 * A text field variant that shows its label in a separate TextView and an optional icon beside the
 * input. It reads its own CampoIcone styleable attributes instead of the base ones, then inflates
 * campo_icone. After that it runs the same configuration sequence as the other fields, plus the
 * icon. AdicionarFloatLabel is overridden so the label goes into the TextView.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using AndroidX.Core.Content;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    using TextView = Android.Widget.TextView;
    using ImageView = Android.Widget.ImageView;

    public class CampoIcone : global::App.Droid.Utils.Componentes.CampoTexto.CampoTexto
    {
        TextView _tvLabel;
        ImageView _ivIcone;

        Drawable _statImage;

        public CampoIcone(Context context) : base(context)
        {
        }

        public CampoIcone(Context context, IAttributeSet attrs) : base(context, attrs)
        {
        }

        public CampoIcone(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
        }

        public CampoIcone(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
        }

        /// <summary>
        /// Attributes are read only when attrs is given. With null, the fields keep their current
        /// values, and ConfigurarViews still runs.
        /// </summary>
        protected override void InicializarView(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.CampoIcone, 0, 0);
                _statImage = typedArray.GetDrawable(Resource.Styleable.CampoIcone_statImage);

                // When the attribute is absent, the code falls back to 6 and casts it directly to
                // CampoTextoInputType.
                var inputType = typedArray.GetInt(Resource.Styleable.CampoIcone_inputType, 6);
                _inputType = (CampoTextoInputType)inputType;

                // A missing string becomes empty, so the IsNullOrEmpty check in
                // AdicionarFloatLabel skips it.
                _floatLabel = typedArray.GetString(Resource.Styleable.CampoIcone_floatLabel) ?? string.Empty;
                _mensagemAjuda = typedArray.GetString(Resource.Styleable.CampoIcone_mensagemAjuda) ?? string.Empty;
                _maxLines = typedArray.GetInt(Resource.Styleable.CampoIcone_linhasVisiveis, 1);
                // A missing maxLength gives 0, and a missing linhasVisiveis gives 1.
                _maxLength = typedArray.GetInt(Resource.Styleable.CampoIcone_maxLength, 0);
                _endImage = typedArray.GetDrawable(Resource.Styleable.CampoIcone_endImage);

                // Recycle runs after all the reads, because the TypedArray must not be used once
                // it is recycled.
                typedArray.Recycle();
            }
            ConfigurarViews(context);
        }

        protected override void ConfigurarViews(Context context)
        {
            var layoutInflate = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            layoutInflate.Inflate(Resource.Layout.campo_icone, this);

            _tilCampoTexto = FindViewById<Google.Android.Material.TextField.TextInputLayout>(Resource.Id.campoTexto_campoTexto);
            // _tvLabel and _ivIcone must be found before AdicionarFloatLabel and ConfigurarIcone
            // run, since those two use them.
            _tvLabel = FindViewById<TextView>(Resource.Id.labelForm_campoTexto);
            _ivIcone = FindViewById<ImageView>(Resource.Id.iconeForm_campoTexto);

            AdicionarFloatLabel(_floatLabel);
            ConfigurarIcone(_statImage);
            AtribuirMaxLength(_maxLength);
            AtribuirLinhasVisiveis(_maxLines);
            ConfigurarMensagemAjuda(_mensagemAjuda);
            ConfigurarBotaoFechar(_endImage);
            ConfigurarMascara();
        }

        /// <summary>
        /// An empty label leaves the TextView as the layout defines it. Otherwise the TextView is
        /// shown and given the text.
        /// </summary>
        public override void AdicionarFloatLabel(string floatLabel)
        {
            if (string.IsNullOrEmpty(floatLabel))
            {
                return;
            }

            _tvLabel.ExibirView(true);
            _tvLabel.Text = floatLabel;
        }

        /// <summary>
        /// A null drawable keeps whatever image the layout already sets.
        /// </summary>
        public void ConfigurarIcone(Drawable drawable)
        {
            if (drawable == null)
            {
                return;
            }

            _ivIcone.SetImageDrawable(drawable);
        }
    }
}
