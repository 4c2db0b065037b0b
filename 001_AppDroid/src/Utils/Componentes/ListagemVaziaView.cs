/*
 * Shows an empty-list placeholder made of a tinted icon, a title and a message. Constructors that
 * take a context read optional XML attributes, then IniciarView inflates the layout and applies
 * the icon, title and message. The public Configurar methods let callers change each part later,
 * and missing title or message text hides the matching view.
 */
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Graphics.Drawable;
using App.Droid.Extensions;
using JetBrains.Annotations;

namespace App.Droid.Utils.Componentes;

public class ListagemVaziaView : ConstraintLayout
{
    private ImageView _ivIcone;
    private TextView _tvTitulo;
    private TextView _tvMensagem;
    private Drawable _icone;
    private string _titulo;
    private string _mensagem;

    private void Inicializacao(Context context, IAttributeSet attrs = null)
    {
        if (attrs != null)
        {
            var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.ListaVaziaView, 0, 0);
            _icone = typedArray.GetDrawable(Resource.Styleable.ListaVaziaView_iconeListaVaziaView);
            // Missing attributes become empty strings, so the title and message views start
            // hidden.
            _titulo = typedArray.GetString(Resource.Styleable.ListaVaziaView_tituloListaVaziaView) ?? string.Empty;
            _mensagem = typedArray.GetString(Resource.Styleable.ListaVaziaView_mensagemListaVaziaView) ?? string.Empty;
            typedArray.Recycle();
        }

        IniciarView(context);
    }

    private void IniciarView(Context context)
    {
        var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
        // Attaches the inflated views under this view, which is where the FindViewById calls below
        // look for them.
        inflater?.Inflate(Resource.Layout.layout_listagem_vazia, this);

        _ivIcone = FindViewById<ImageView>(Resource.Id.iv_icone_listagem_vazio);
        ConfigurarIcone(_icone);

        _tvTitulo = FindViewById<TextView>(Resource.Id.tv_titulo_listagem_vazio);
        ConfigurarTitulo(_titulo);

        _tvMensagem = FindViewById<TextView>(Resource.Id.tv_mensagem_listagem_vazio);
        ConfigurarMensagem(_mensagem);
    }

    /// <summary>
    /// The runtime uses this to wrap an existing object. Nothing is inflated, so the child view
    /// fields stay null.
    /// </summary>
    protected ListagemVaziaView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
    {
    }

    public ListagemVaziaView([NotNull] Context context) : base(context)
    {
        Inicializacao(context);
    }

    public ListagemVaziaView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
    {
        Inicializacao(context, attrs);
    }

    public ListagemVaziaView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs,
        defStyleAttr)
    {
        Inicializacao(context, attrs);
    }

    public ListagemVaziaView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(
        context, attrs, defStyleAttr, defStyleRes)
    {
        Inicializacao(context, attrs);
    }

    private void ConfigurarIcone(Drawable icone)
    {
        // A null icon returns early and leaves whatever image the layout already set.
        if (icone == null)
        {
            return;
        }

        var corIconeListaVazia = Context.ObterCor(Resource.Color.cor_icones_texto_peltaro_warning_negative);
        // Wrap gives a drawable that DrawableCompat can tint. Every icon, whatever its source, is
        // tinted with the same warning_negative colour.
        var drawableIconeListaVazia = DrawableCompat.Wrap(icone);

        DrawableCompat.SetTint(drawableIconeListaVazia, (int)corIconeListaVazia);

        _ivIcone.SetImageDrawable(drawableIconeListaVazia);
    }

    /// <summary>
    /// Takes a drawable resource id, resolves it with Resources.GetDrawable and sends it through
    /// the same tinting path.
    /// </summary>
    public void ConfigurarIcone(int icone)
    {
        ConfigurarIcone(Context.Resources.GetDrawable(icone));
    }

    public void ConfigurarTitulo(string titulo)
    {
        var possuiTitulo = !string.IsNullOrEmpty(titulo);

        // A null or empty title hides the view and keeps its old text.
        _tvTitulo.ExibirView(possuiTitulo);

        if (possuiTitulo)
        {
            _tvTitulo.Text = titulo;
        }
    }

    public void ConfigurarMensagem(string mensagem)
    {
        // Same rule as the title: a null or empty message hides the message view.
        var possuiMensagem = !string.IsNullOrEmpty(mensagem);

        _tvMensagem.ExibirView(possuiMensagem);

        if (possuiMensagem)
        {
            _tvMensagem.Text = mensagem;
        }
    }
}
