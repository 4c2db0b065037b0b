/*
 * Shows a user badge: a label, a circular image and an optional background colour or image. The
 * constructors that take a context read XML attributes, then ConfigurarViews inflates the layout
 * and applies the text, image and background. AdicionarTexto and AdicionarImagem can update the
 * label and image later, and they keep the last values in fields.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using JetBrains.Annotations;

namespace App.Droid.Utils.Componentes;

public class UserView : ConstraintLayout
{
    private TextView _label;
    private CircleImageView _imagem;
    private ConstraintLayout _container;

    private Drawable _backgroundImage;

    private Color _backgroundColor;
    private Color _textColor;

    private string _text;

    private int _src;
    private Drawable _srcDrawable;

    private void InicializarView(Context context, IAttributeSet attrs = null)
    {
        if (attrs != null)
        {
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.UserView, 0, 0);
            // Transparent serves as the "not set" value, and ConfigurarViews later uses it to skip
            // applying a background colour.
            _backgroundColor = typedArray.GetColor(Resource.Styleable.UserView_colorBackgroundUser, (int)Color.Transparent);
            _backgroundImage = typedArray.GetDrawable(Resource.Styleable.UserView_backgroundImageUser);
            _srcDrawable = typedArray.GetDrawable(Resource.Styleable.UserView_srcUserDrawable);
            _textColor = typedArray.GetColor(Resource.Styleable.UserView_colorTextoUser, (int)Color.White);
            _text = typedArray.GetString(Resource.Styleable.UserView_textoUser);
            // An integer image resource id, which is 0 when the attribute is absent.
            _src = typedArray.GetInt(Resource.Styleable.UserView_srcUser, 0);
            typedArray.Recycle();
        }

        ConfigurarViews(context);
    }

    private void ConfigurarViews(Context context)
    {
        var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        inflater?.Inflate(Resource.Layout.layout_user, this);

        _label = FindViewById<TextView>(Resource.Id.tv_label);
        _label.SetTextColor(_textColor);

        AdicionarTexto(_text);

        _imagem = FindViewById<CircleImageView>(Resource.Id.cim_nome);

        // The resource id is applied first, and a drawable attribute, when present, then replaces
        // it.
        AdicionarImagem(_src);

        if (_srcDrawable != null)
        {
            AdicionarImagem(_srcDrawable);
        }

        _container = FindViewById<ConstraintLayout>(Resource.Id.cl_user_view_container);

        // A colour equal to Transparent counts as unset and is skipped, so an explicitly
        // transparent colour is never applied here.
        if (_backgroundColor != Color.Transparent)
        {
            _container.SetBackgroundColor(_backgroundColor);
        }

        if (_backgroundImage != null)
        {
            // Applied after the colour, so a background image replaces any background colour.
            _container.SetBackgroundDrawable(_backgroundImage);
        }
    }

    public void AdicionarTexto(string valor)
    {
        _text = valor;

        _label.Text = _text;
    }

    public void AdicionarImagem(int valor)
    {
        _src = valor;

        _imagem.SetImageResource(valor);
    }

    public void AdicionarImagem(Drawable valor)
    {
        _srcDrawable = valor;

        _imagem.SetImageDrawable(valor);
    }

    /// <summary>
    /// The runtime uses this to wrap an existing object. No layout is inflated, so the view fields
    /// stay null.
    /// </summary>
    protected UserView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public UserView([NotNull] Context context) : base(context)
    {
        InicializarView(context);
    }

    public UserView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
    {
        InicializarView(context, attrs);
    }

    public UserView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
    {
        InicializarView(context, attrs);
    }

    public UserView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
    {
        InicializarView(context, attrs);
    }
}
