/*
 * Builds a card from a layout, with an icon, a title, a message and an optional action button, and
 * styles it by message type. Each constructor that takes a context reads optional XML attributes
 * into fields. ConfigurarViews then inflates the layout, finds the child views and applies the
 * title, message, button and theme in that order. Callers can use the public Configurar methods
 * later to change the content at runtime. A click on the inner button is passed on as the
 * parameterless AcaoBotao event.
 */
using System;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Annotations;
using AndroidX.AppCompat.Content.Res;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;

namespace App.Droid.Utils.Componentes;

public class InfoMessageCard : ConstraintLayout
{
    /// <summary>
    /// Raised with no arguments when the inner button is clicked. The handler is only attached
    /// after ConfigurarBotao receives non-empty text.
    /// </summary>
    public event Action AcaoBotao;

    private ConstraintLayout _clContainer;
    private ImageView _ivIcone;
    private TextView _tvTitulo;
    private TextView _tvMensagem;
    private BotaoPeltaro _btmAcao;

    /// <summary>
    /// These fields hold values read from XML attributes. Without attributes they keep their
    /// defaults: Default for the message type, the zero value for the button theme and null for the
    /// strings.
    /// </summary>
    private TipoDeMensagem _tipoMensagem;
    private BotaoPeltaro.TemaBotaoPeltaro _temaBotao;
    private string _titulo;
    private string _mensagem;
    private string _textoBotao;

    /// <summary>
    /// The runtime uses this constructor to wrap an existing Java object. It skips InicializarView,
    /// so the child view fields stay null.
    /// </summary>
    protected InfoMessageCard(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public InfoMessageCard(Context context) : base(context)
    {
        InicializarView(context);
    }

    public InfoMessageCard(Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InicializarView(context, attrs);
    }

    public InfoMessageCard(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        InicializarView(context, attrs);
    }

    public InfoMessageCard(
        Context context,
        IAttributeSet attrs,
        int defStyleAttr,
        int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        InicializarView(context, attrs);
    }

    private void InicializarView(
        Context context,
        IAttributeSet attrs = null)
    {
        if (attrs != null)
        {
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.InfoMessageCard, 0, 0);

            // The integer attribute is used as a position in the enum's value array rather than
            // cast directly. With the members declared below, 0 gives Default and 3 gives Tip. A
            // number past the last member makes GetValue throw.
            var enumValues = Enum.GetValues(typeof(TipoDeMensagem));
            var valorTipoMensagem = typedArray.GetInt(Resource.Styleable.InfoMessageCard_tipoInfoMessageCard, 0);
            _tipoMensagem = (TipoDeMensagem)enumValues.GetValue(valorTipoMensagem);

            var enumTemas = Enum.GetValues(typeof(BotaoPeltaro.TemaBotaoPeltaro));
            // The button theme defaults to index 1 of TemaBotaoPeltaro's declared values, not
            // index 0.
            var valorTemaBotao = typedArray.GetInt(Resource.Styleable.InfoMessageCard_temaBotaoPeltaro, 1);
            _temaBotao = (BotaoPeltaro.TemaBotaoPeltaro)enumTemas.GetValue(valorTemaBotao);

            _titulo = typedArray.GetString(Resource.Styleable.InfoMessageCard_tituloInfoMessageCard);
            _mensagem = typedArray.GetString(Resource.Styleable.InfoMessageCard_mensagemInfoMessageCard);
            _textoBotao = typedArray.GetString(Resource.Styleable.InfoMessageCard_textoBotaoPeltaro);

            // The TypedArray has to be recycled once every attribute has been read, so all reads
            // come before this call.
            typedArray.Recycle();
        }

        // Runs whether or not attributes were given, so the layout is inflated on every
        // construction path except the wrapper one.
        ConfigurarViews(context);
    }

    private void ConfigurarViews(Context context)
    {
        var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        // Inflating with this view as root attaches the layout's views directly under the card,
        // which is why FindViewById on the card finds them below.
        inflater?.Inflate(Resource.Layout.layout_info_message_card, this);

        _clContainer = FindViewById<ConstraintLayout>(Resource.Id.cl_info_message_card_container);
        _ivIcone = FindViewById<ImageView>(Resource.Id.iv_info_message_card_icone);
        _tvTitulo = FindViewById<TextView>(Resource.Id.tv_info_message_card_titulo);

        // Each Configurar call needs its TextView found first, so finding and configuring are
        // interleaved here.
        ConfigurarTitulo(_titulo);

        _tvMensagem = FindViewById<TextView>(Resource.Id.tv_info_message_card_mensagem);

        ConfigurarMensagem(_mensagem);

        _btmAcao = FindViewById<BotaoPeltaro>(Resource.Id.btm_info_message_card_botao_acao);

        // A missing text attribute becomes an empty string, which keeps the button hidden.
        ConfigurarBotao(_textoBotao ?? string.Empty, _temaBotao);

        ConfigurarTema(_tipoMensagem);
    }

    public void ConfigurarTitulo(string titulo)
    {
        // A null or empty title hides the TextView and leaves its previous text in place.
        var possuiTitulo = !string.IsNullOrEmpty(titulo);

        _tvTitulo.ExibirView(possuiTitulo);

        if (possuiTitulo)
        {
            _tvTitulo.Text = titulo;
        }
    }

    public void ConfigurarMensagem(string mensagem)
    {
        // Unlike the title, the message view is never hidden here; null just clears its text.
        _tvMensagem.Text = mensagem;
    }

    public void ConfigurarBotao(string textoBotao, BotaoPeltaro.TemaBotaoPeltaro temaBotao)
    {
        var possuiTextoBotao = !string.IsNullOrEmpty(textoBotao);

        // With no text the button is hidden, and its theme and click wiring are left as they were.
        _btmAcao.ExibirView(possuiTextoBotao);

        if (possuiTextoBotao)
        {
            _btmAcao.ConfigurarBotao(textoBotao, true);
            _btmAcao.ConfigurarTema(temaBotao);

            // Removing the handler before adding it keeps a single subscription when
            // ConfigurarBotao is called more than once, so one click raises AcaoBotao once.
            _btmAcao.OnButtonClickListener -= CliqueBotaoPeltaro;
            _btmAcao.OnButtonClickListener += CliqueBotaoPeltaro;
        }
    }

    private void CliqueBotaoPeltaro(object o, BotaoPeltaro.OnButtonClickArgs onButtonClickArgs)
    {
        AcaoBotao?.Invoke();
    }

    /// <summary>
    /// Chooses an icon and colour resources for the message type and applies them to the icon, to
    /// both text views and to the container background. Warning and Critical share the warning icon
    /// but use different colours. Tip and Feature share colours but use different icons. Default
    /// and any value not listed fall to the info icon.
    /// </summary>
    public void ConfigurarTema(TipoDeMensagem tipoMensagem)
    {
        int drawableId;
        // In every branch the icon and the text receive the same colour resource.
        int corIcone;
        int corTexto;
        int corBackground;

        switch (tipoMensagem)
        {
            case TipoDeMensagem.Warning:
                drawableId = Resource.Drawable.icon_warning;
                corIcone = Resource.Color.cor_icones_texto_peltaro_warning;
                corTexto = Resource.Color.cor_icones_texto_peltaro_warning;
                corBackground = Resource.Color.info_message_card_background_warning;
                break;

            case TipoDeMensagem.Critical:
                drawableId = Resource.Drawable.icon_warning;
                corIcone = Resource.Color.cor_icones_texto_peltaro_warning_negative;
                corTexto = Resource.Color.cor_icones_texto_peltaro_warning_negative;
                corBackground = Resource.Color.info_message_card_background_critical;
                break;

            case TipoDeMensagem.Tip:
                drawableId = Resource.Drawable.icon_bell;
                corIcone = Resource.Color.cor_icone_info_message_card_tip;
                corTexto = Resource.Color.cor_icone_info_message_card_tip;
                corBackground = Resource.Color.info_message_card_background_tip;
                break;

            case TipoDeMensagem.Feature:
                drawableId = Resource.Drawable.icon_feature;
                corIcone = Resource.Color.cor_icone_info_message_card_tip;
                corTexto = Resource.Color.cor_icone_info_message_card_tip;
                corBackground = Resource.Color.info_message_card_background_tip;
                break;

            case TipoDeMensagem.Insight:
                drawableId = Resource.Drawable.icon_light_bulb;
                corIcone = Resource.Color.cor_icone_info_message_card_insight;
                corTexto = Resource.Color.cor_icone_info_message_card_insight;
                corBackground = Resource.Color.info_message_card_background_insight;
                break;

            default:
                drawableId = Resource.Drawable.icon_info;
                corIcone = Resource.Color.cor_icone_info_message_card_default;
                corTexto = Resource.Color.cor_icone_info_message_card_default;
                corBackground = Resource.Color.info_message_card_background_default;
                break;
        }

        ConfigurarIcone(corIcone, drawableId);

        ConfigurarCorDoTexto(corTexto);

        ConfigurarCorBackground(corBackground);
    }

    private void ConfigurarIcone(
        [ColorRes] int color,
        [DrawableRes] int drawId)
    {
        // The drawable is loaded through AppCompatResources. The SrcIn colour filter then paints
        // it in the resolved colour while keeping its shape.
        var drawable = AppCompatResources.GetDrawable(Context, drawId);
        drawable.SetColorFilter(new Color(ContextCompat.GetColor(Context, color)), PorterDuff.Mode.SrcIn);
        _ivIcone.SetImageDrawable(drawable);
    }

    private void ConfigurarCorDoTexto([ColorRes] int color)
    {
        // Title and message get the same colour state list, so both change together with the
        // message type.
        _tvTitulo.SetTextColor(ContextCompat.GetColorStateList(Context, color));
        _tvMensagem.SetTextColor(ContextCompat.GetColorStateList(Context, color));
    }

    private void ConfigurarCorBackground([ColorRes] int color)
    {
        ViewAtribuirBackgroundTintColor.AtribuirBackgroundTintColor(_clContainer, color);
    }

    /// <summary>
    /// The XML attribute value is a position in this declaration order. Reordering or inserting
    /// members changes which type existing layouts select.
    /// </summary>
    public enum TipoDeMensagem
    {
        Default,
        Warning,
        Critical,
        Tip,
        Feature,
        Insight
    }
}
