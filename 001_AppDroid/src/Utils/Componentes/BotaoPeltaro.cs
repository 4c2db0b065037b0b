/*
 * Builds a themed, sized text button on a LinearLayout. Custom XML attributes are read into
 * fields, a layout is inflated, and its text_acao TextView becomes the clickable surface.
 * Construction runs InicializarView, then ConfigurarViews, which calls ConfigurarBotao (text,
 * click wiring, enabled state), ConfigurarEnabled and ConfigurarTema in turn, and finally
 * ConfigurarTamanho. _tema and _enabled are shared state, so later public calls re-apply colours
 * from them. Clicks on the TextView are re-raised as OnButtonClickListener with this button as
 * sender.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using App.Droid.Extensions;
using Exception = System.Exception;

namespace App.Droid.Utils.Componentes
{
    public class BotaoPeltaro : LinearLayout
    {
        #region --Variaveis--

        private TextView _tvAcao;

        private TemaBotaoPeltaro _tema;
        private TamanhoBotaoPeltaro _tamanho;

        /// <summary>
        /// Raised once per click on the inner TextView, with this button as sender and a new
        /// OnButtonClickArgs whose Intent is empty and whose RequestCode is 0.
        /// </summary>
        public event EventHandler<OnButtonClickArgs> OnButtonClickListener;

        private bool _enabled = true;
        /// <summary>
        /// Stays empty when the button is constructed without attributes, so it shows no text until
        /// ConfigurarBotao is called.
        /// </summary>
        private string _textoBotao = string.Empty;
        #endregion

        #region --EnumsDisponiveis--

        public enum TemaBotaoPeltaro
        {
            Primary,
            Secondary,
            Critical
        }

        public enum TamanhoBotaoPeltaro
        {
            Sm,
            Md,
            Lg
        }

        #endregion

        #region --Construtores--

        #region --Inicialização--

        protected BotaoPeltaro(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        /// <summary>
        /// Without attributes, _tema and _tamanho keep their first members, Primary and Sm, and
        /// _enabled stays true.
        /// </summary>
        public BotaoPeltaro(Context context) : base(context)
        {
            InicializarView(context);
        }

        public BotaoPeltaro(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InicializarView(context, attrs);
        }

        public BotaoPeltaro(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InicializarView(context, attrs);
        }

        public BotaoPeltaro(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs,
            defStyleAttr, defStyleRes){
            InicializarView(context, attrs);
        }
        #endregion

        #endregion

        #region --Metodos--

        private void InicializarView(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                // Attribute indices are positions within the BotaoPeltaroView styleable: 0
                // enabled, 1 size, 2 theme, 3 text.
                TypedArray styled_attrs = context.ObtainStyledAttributes(attrs, Resource.Styleable.BotaoPeltaroView, 0, 0);

                // The theme attribute holds an ordinal, so the integer maps onto the declaration
                // order of TemaBotaoPeltaro; reordering the enum changes which theme a layout
                // gets.
                var temas = Enum.GetValues(typeof(TemaBotaoPeltaro));
                int temaIndex = styled_attrs.GetInt(2, 0);

                // Array.GetValue throws IndexOutOfRangeException for an ordinal outside 0 to 2,
                // for example a theme value of 3.
                _tema = (TemaBotaoPeltaro)temas.GetValue(temaIndex);

                var tamanhos = Enum.GetValues(typeof(TamanhoBotaoPeltaro));
                int tamanhoIndex = styled_attrs.GetInt(1, 0);
                _tamanho = (TamanhoBotaoPeltaro)tamanhos.GetValue(tamanhoIndex);
                _enabled = styled_attrs.GetBoolean(0, true);
                // TypedArray.GetString returns null when the text attribute is absent, and that
                // null is passed on to the TextView.
                _textoBotao = styled_attrs.GetString(3);

                // Recycle hands the TypedArray back to the system, so every value is read into
                // fields before this point and the array is not touched afterwards.
                styled_attrs.Recycle();
            }

            ConfigurarViews(context);
        }

        private void ConfigurarViews(Context context)
        {
            var inflater = (LayoutInflater) context.GetSystemService(Context.LayoutInflaterService);
            // Inflating with this as root attaches the layout's views as children, which lets
            // FindViewById below find text_acao.
            inflater?.Inflate(Resource.Layout.botao_peltaro_layout, this);

            _tvAcao = FindViewById<TextView>(Resource.Id.text_acao);

            // These calls must come after _tvAcao is assigned, because every Configurar method
            // writes to it. ConfigurarBotao also applies the theme through ConfigurarEnabled.
            ConfigurarBotao(_textoBotao, _enabled);
            ConfigurarTamanho(_tamanho);
        }
        

        public void ConfigurarBotao(string textoBotao, bool enabled = true)
        {
            _tvAcao.Text = textoBotao;
            // Removing the handler before adding it keeps exactly one subscription. Repeated
            // ConfigurarBotao calls therefore never raise OnButtonClickListener more than once per
            // click.
            _tvAcao.Click -= CliqueBotaoPeltaro;
            _tvAcao.Click += CliqueBotaoPeltaro;
            ConfigurarEnabled(enabled);
        }

        private void CliqueBotaoPeltaro(object sender, EventArgs args)
        {
            OnButtonClickListener?.Invoke(this, new OnButtonClickArgs());
        }

        /// <summary>
        /// The TextView's Enabled is set here, along with the _enabled field that the colour
        /// picked in ConfigurarTema reads.
        /// </summary>
        public void ConfigurarEnabled(bool enabled)
        {
            _enabled = enabled;
            _tvAcao.Enabled = enabled;
            ConfigurarTema(_tema);
        }

        public void ConfigurarTema(TemaBotaoPeltaro tema)
        {
            _tema = tema;
            int shapeId;
            int colorId;
            // Primary, and any other value, fall to the default branch. Each theme pairs a
            // background drawable with a text colour that _enabled picks as the enabled or
            // disabled variant.
            switch (tema)
            {
                case TemaBotaoPeltaro.Secondary:
                    shapeId = Resource.Drawable.botao_peltaro_secondary;
                    colorId = _enabled ? Resource.Color.fonte_tema_peltaro_secondary : Resource.Color.fonte_tema_peltaro_outline;
                    break;
                case TemaBotaoPeltaro.Critical:
                    shapeId = Resource.Drawable.botao_peltaro_critical;
                    colorId = _enabled ? Resource.Color.fonte_critica : Resource.Color.fonte_critica_disabled;
                    break;
                default:
                    shapeId = Resource.Drawable.botao_peltaro_primary;
                    colorId = _enabled ? Resource.Color.peltaroPrimaryBlue : Resource.Color.blue_shade_50_desabilitado;
                    break;
            }

            _tvAcao.SetBackgroundResource(shapeId);
            _tvAcao.SetTextColor(Context.ObterCor(colorId));
        }

        public void ConfigurarTamanho(TamanhoBotaoPeltaro tamanho)
        {
            int tamanhoFonte;
            int padding;
            int bottomDp;

            // Sm gives text size 12, 4 dp top and bottom and 8 dp left and right. Md gives 14, 8
            // and 12. Lg, and any other value, gives 16, 12 and 16.
            switch (tamanho)
            {
                case TamanhoBotaoPeltaro.Sm:
                    tamanhoFonte = 12;
                    padding = Context.ConverterDpParaPixel(4);
                    bottomDp = Context.ConverterDpParaPixel(8);
                    break;
                case TamanhoBotaoPeltaro.Md:
                    tamanhoFonte = 14;
                    padding = Context.ConverterDpParaPixel(8);
                    bottomDp = Context.ConverterDpParaPixel(12);
                    break;
                default:
                    tamanhoFonte = 16;
                    padding = Context.ConverterDpParaPixel(12);
                    bottomDp = Context.ConverterDpParaPixel(16);
                    break;
            }

            _tvAcao.TextSize = tamanhoFonte;
            // bottomDp is applied to left and right and padding to top and bottom, both as
            // returned by ConverterDpParaPixel.
            _tvAcao.SetPadding(bottomDp, padding, bottomDp, padding);
        }


        #endregion

        #region --Classes--

        /// <summary>
        /// Carries an optional Intent and request code. A null Intent becomes a new empty Intent,
        /// and a null request code becomes 0.
        /// </summary>
        public class OnButtonClickArgs
        {
            public Intent Intent { get; }
            public int RequestCode { get; }

            public OnButtonClickArgs(Intent intent = null, int? requestCode = 0)
            {
                Intent = intent ?? new Intent();
                RequestCode = requestCode ?? default;
            }
        }

        #endregion
    }
}
