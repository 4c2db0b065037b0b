/*
 * A text field view that inflates campo_texto into itself and wraps a Material TextInputLayout,
 * set up from XML attributes or from later calls. Construction reads the styled attributes into
 * the protected fields. ConfigurarViews then applies them in order: hint, length filter, line
 * count, helper text, end icon and input type. ConfigurarMascara owns the shared CombineWatcher:
 * it refills its list with a ClearTextWatcher plus at most one mask or currency watcher, and
 * registers it on the EditText unless EventoPadraoDesabilitado is set. When an end image is given,
 * the end icon clears the text and raises AoLimparClickListener.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Text;
using Android.Views;
using Android.Widget;
using Android.Util;
using AndroidX.ConstraintLayout.Widget;
using Google.Android.Material.TextField;
using System;
using App.Droid.Utils.Componentes.CampoTexto.Watchers;

namespace App.Droid.Utils.Componentes.CampoTexto
{
    public class CampoTexto : ConstraintLayout, View.IOnClickListener
    {
        #region Atributos

        protected TextInputLayout _tilCampoTexto;
        protected CampoTextoInputType _inputType;
        protected string _floatLabel;
        protected string _mensagemAjuda;
        protected int _maxLength, _maxLines;
        protected Drawable _endImage;
        protected int _casasDecimais;

        /// <summary>
        /// Reads the EditText from the inflated TextInputLayout, so it is usable only after
        /// ConfigurarViews has run.
        /// </summary>
        public EditText TieCampoTexto => _tilCampoTexto.EditText;

        #endregion

        #region Eventos

        /// <summary>
        /// Raised by Limpar after the text has been emptied.
        /// </summary>
        public event EventHandler AoLimparClickListener;

        #endregion

        #region Propriedades

        public string Text
        {
            // Falls back to an empty string when there is no EditText. Setting the value goes
            // through SetText, so the registered watchers run on the new value.
            get { return (TieCampoTexto as TextView)?.Text ?? string.Empty; }
            set { (TieCampoTexto as TextView)?.SetText(value, TextView.BufferType.Normal); }
        }

        /// <summary>
        /// Utiliza-se esta propriedade, caso queira impedir que o evento de formatação e alteração por máscara funcione.
        /// Ao iniciar ele definido como desabilitado.
        /// </summary>
        public bool EventoPadraoDesabilitado { get; set; }

        /// <summary>
        /// Combina todos os TextWatchers padrões do componente.
        /// </summary>
        public CombineWatcher CombineWatcher { get; } = new CombineWatcher();

        #endregion

        #region Construtores

        public CampoTexto(Context context) : base(context)
        {
            // With no attributes the fields keep their type defaults (0 or null), so no hint,
            // length filter or line count is applied, and the input type and decimal places are
            // both 0.
            this.InicializarView(context);
        }

        public CampoTexto(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            this.InicializarView(context, attrs);
        }

        public CampoTexto(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            this.InicializarView(context, attrs);
        }

        public CampoTexto(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            this.InicializarView(context, attrs);
        }

        #endregion

        #region Métodos

        protected virtual void InicializarView(Context context, IAttributeSet attrs = null)
        {
            // Defaults when an attribute is missing: input type 6, one line, no length limit (0),
            // two decimal places, and default events enabled.
            if (attrs != null)
            {
                TypedArray typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.CampoTexto, 0, 0);
                int inputType = typedArray.GetInt(Resource.Styleable.CampoTexto_inputType, 6);
                this._inputType = (CampoTextoInputType)inputType;
                this._floatLabel = typedArray.GetString(Resource.Styleable.CampoTexto_floatLabel) ?? string.Empty;
                this._mensagemAjuda = typedArray.GetString(Resource.Styleable.CampoTexto_messageHelperText) ?? string.Empty;
                this._maxLines = typedArray.GetInt(Resource.Styleable.CampoTexto_maxLines, 1);
                this._maxLength = typedArray.GetInt(Resource.Styleable.CampoTexto_maxLength, 0);
                this._endImage = typedArray.GetDrawable(Resource.Styleable.CampoTexto_endImage);
                this._casasDecimais = typedArray.GetInt(Resource.Styleable.CampoTexto_casasDecimais, 2);
                this.EventoPadraoDesabilitado = typedArray.GetBoolean(Resource.Styleable.CampoTexto_eventoPadraoDesabilitado, false);
                // Recycle releases the TypedArray, so nothing can be read from it after this line.
                typedArray.Recycle();
            }
            this.ConfigurarViews(context);
        }

        protected virtual void ConfigurarViews(Context context)
        {
            (context.GetSystemService(Context.LayoutInflaterService) as LayoutInflater)?
                .Inflate(Resource.Layout.campo_texto, this);
            // The lookup only succeeds after the inflate above has attached the layout's views to
            // this ConstraintLayout; every call below uses _tilCampoTexto.
            this._tilCampoTexto = base.FindViewById<TextInputLayout>(Resource.Id.til_campoTexto);

            this.AdicionarFloatLabel(_floatLabel);
            this.AtribuirMaxLength(_maxLength);
            this.AtribuirLinhasVisiveis(_maxLines);
            this.ConfigurarMensagemAjuda(_mensagemAjuda);
            this.ConfigurarBotaoFechar(_endImage);
            // ConfigurarMascara runs last and, unless the attribute set EventoPadraoDesabilitado,
            // registers CombineWatcher on the EditText.
            this.ConfigurarMascara();
        }

        public virtual void AdicionarFloatLabel(string floatLabel)
        {
            // A null or empty label leaves the layout's existing hint untouched.
            if (!string.IsNullOrEmpty(floatLabel))
            {
                this._tilCampoTexto.Hint = floatLabel;
            }
        }

        public void AtribuirMaxLength(int maxLength)
        {
            // SetFilters replaces the EditText's whole filter array, so any earlier input filters
            // are dropped. A value of 0 or less leaves the current filters as they are.
            if (maxLength > 0)
            {
                (this._tilCampoTexto.EditText as TextView)?.SetFilters(new IInputFilter[] { new InputFilterLengthFilter(maxLength) });
            }
        }

        public void AtribuirLinhasVisiveis(int qtdLinhas)
        {
            // A count of 0 or less changes nothing. Otherwise the field shows exactly that many
            // lines, with the text anchored to the top start.
            if (qtdLinhas <= 0) return;
            (this._tilCampoTexto.EditText as TextView)?.SetLines(qtdLinhas);
            (this._tilCampoTexto.EditText as TextView)!.Gravity = GravityFlags.Start | GravityFlags.Top;
        }

        public void ConfigurarMensagemAjuda(string mensagem)
        {
            // Helper text is enabled even when the message is empty or null.
            this._tilCampoTexto.HelperTextEnabled = true;
            this._tilCampoTexto.HelperText = mensagem;
        }

        public void ExibirErro(string mensagem)
        {
            this._tilCampoTexto.ErrorEnabled = true;
            this._tilCampoTexto.Error = mensagem;
            // The error icon is always replaced by custom_error, whatever icon the layout had
            // before.
            this._tilCampoTexto.SetErrorIconDrawable(Resource.Drawable.custom_error);
        }

        public void EsconderErro()
        {
            this._tilCampoTexto.ErrorEnabled = false;
            this._tilCampoTexto.ErrorIconDrawable = null;
        }

        public void ExibirPrefixoObrigatorio()
        {
            // Each call prepends another marker, so calling it twice on "Nome" gives "* * Nome".
            this._tilCampoTexto.Hint = "* " + this._tilCampoTexto.Hint;
        }

        /// <summary>
        /// ConfigurarMascara rebuilds the default watchers each time, so only the mask of the
        /// current type runs.
        /// </summary>
        public void ConfigurarInputType(CampoTextoInputType inputType)
        {
            this._inputType = inputType;
            this.ConfigurarMascara();
        }

        protected void ConfigurarBotaoFechar(Drawable endImage)
        {
            // Without an end image no end icon is set up, and no click listener is attached to it.
            if (endImage is null)
            {
                return;
            }

            // The icon starts hidden; the ClearTextWatcher in CombineWatcher shows it only while
            // the field has text.
            this._tilCampoTexto.EndIconVisible = false;
            this._tilCampoTexto.EndIconDrawable = endImage;

            Android.Content.Res.ColorStateList stateList =
                ColorService.ObterColorStateList(TieCampoTexto.Context, Resource.Color.backgroundColorError);
            this._tilCampoTexto.SetEndIconTintList(stateList);
            // Clicks on the end icon arrive in OnClick, which clears the field when the clicked
            // view's id is text_input_end_icon.
            this._tilCampoTexto.SetEndIconOnClickListener(this);
        }

        /// <summary>
        /// Replaces the watchers in CombineWatcher.Combine, so watchers from earlier calls are
        /// dropped.
        /// </summary>
        protected void ConfigurarMascara()
        {
            string hint = string.Empty;
            
            this.CombineWatcher.Combine.Clear();
            // ClearTextWatcher goes in before any mask watcher, so it runs first on each change.
            this.CombineWatcher.Combine.Add(new ClearTextWatcher(_tilCampoTexto));
            
            InputTypes inputTypes;
            // Only Monetario, Cpf, Cnpj, Cep and Telefone add a formatting watcher; the other
            // cases set only the keyboard type and the placeholder.
            switch (this._inputType)
            {
                case CampoTextoInputType.Decimal:
                    inputTypes = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    hint = "0,00";
                    break;
                case CampoTextoInputType.Numerico:
                    inputTypes = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    break;
                case CampoTextoInputType.Monetario:
                    inputTypes = InputTypes.ClassNumber | InputTypes.NumberFlagDecimal;
                    hint = "R$ 0,00";
                    // The currency watcher takes _casasDecimais as read from the attributes, which
                    // is 2 when the attribute is missing.
                    this.CombineWatcher.Combine.Add(new TextoMonetarioWatcher(_tilCampoTexto.EditText, _casasDecimais));
                    break;
                case CampoTextoInputType.Data:
                    inputTypes = InputTypes.ClassDatetime | InputTypes.DatetimeVariationDate;
                    hint = "00/00/0000";
                    break;
                case CampoTextoInputType.Cpf:
                    inputTypes = InputTypes.ClassNumber | InputTypes.NumberVariationNormal;
                    hint = "000.000.000-00";
                    // In each mask, '#' marks a position filled from the typed text and every
                    // other character is a literal that MaskTextWatcher inserts.
                    this.CombineWatcher.Combine.Add(MaskEditUtil.Mask(_tilCampoTexto.EditText, "###.###.###-##"));
                    break;
                case CampoTextoInputType.Cnpj:
                    inputTypes = InputTypes.ClassNumber | InputTypes.NumberVariationNormal;
                    hint = "00.000.000/0000-00";
                    this.CombineWatcher.Combine.Add(MaskEditUtil.Mask(_tilCampoTexto.EditText, "##.###.###/####-##"));
                    break;
                case CampoTextoInputType.Cep:
                    inputTypes = InputTypes.ClassNumber | InputTypes.NumberVariationNormal;
                    hint = "00000-000";
                    this.CombineWatcher.Combine.Add(MaskEditUtil.Mask(_tilCampoTexto.EditText, "#####-###"));
                    break;
                case CampoTextoInputType.Telefone:
                    inputTypes = InputTypes.ClassPhone;
                    hint = "(00) 00000-0000";
                    this.CombineWatcher.Combine.Add(MaskEditUtil.Mask(_tilCampoTexto.EditText, "(##)####-#####"));
                    break;
                case CampoTextoInputType.Email:
                    inputTypes = InputTypes.TextVariationEmailAddress;
                    hint = "email@dominio.com";
                    break;
                case CampoTextoInputType.TextoLongo:
                    (this.TieCampoTexto as TextView)!.SetSingleLine(false);
                    inputTypes = InputTypes.ClassText | InputTypes.TextFlagMultiLine;
                    (this.TieCampoTexto as TextView)!.Gravity = GravityFlags.Start | GravityFlags.Top;
                    this.TieCampoTexto.HorizontalScrollBarEnabled = false;
                    (this.TieCampoTexto as TextView)!.SetHorizontallyScrolling(false);
                    break;
                // Any other value, including an unknown number from the inputType attribute, falls
                // back to plain text.
                default:
                    inputTypes = InputTypes.ClassText | InputTypes.TextVariationNormal;
                    break;
            }

            (this.TieCampoTexto as TextView)!.InputType = inputTypes;
            // The placeholder is set for every type; it stays empty for Numerico, TextoLongo and
            // the default case.
            this._tilCampoTexto.PlaceholderText = hint;
            
            // When default events are disabled the list is still rebuilt, but the watcher's
            // registration is left as it was.
            if (!EventoPadraoDesabilitado)
            {
                (TieCampoTexto as TextView)!.RemoveTextChangedListener(CombineWatcher);
                AddTextChangedListener();
            }
        }
        
        public virtual void OnClick(View v)
        {
            // Only acts when the clicked view has one of these ids; any other view passed in is ignored.
            if (v.Id == Resource.Id.et_campoTextoComBotaoLimpar_etPesquisa || v.Id == Resource.Id.text_input_end_icon)
            {
                this.Limpar();
            }
        }

        protected void Limpar()
        {
            // Setting Text runs the watchers, so while CombineWatcher is registered,
            // ClearTextWatcher hides the end icon before the event fires.
            this.Text = string.Empty;
            AoLimparClickListener?.Invoke(this, EventArgs.Empty);
        }
        
        /// <summary>
        /// Keeps EventoPadraoDesabilitado in line with whether CombineWatcher is attached, which
        /// ConfigurarMascara relies on when it rebuilds the watchers.
        /// </summary>
        public void AddTextChangedListener()
        {
            (TieCampoTexto as TextView)!.AddTextChangedListener(CombineWatcher);
            EventoPadraoDesabilitado = false;
        }
        /// <summary>
        /// After this, ConfigurarMascara does not attach the watcher again until
        /// AddTextChangedListener is called.
        /// </summary>
        public void RemoveTextChangedListener()
        {
            (TieCampoTexto as TextView)!.RemoveTextChangedListener(CombineWatcher);
            EventoPadraoDesabilitado = true;
        }
        
        #endregion
    }
}
