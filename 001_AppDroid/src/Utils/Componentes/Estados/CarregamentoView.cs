/*
 * Shows a loading state with a title and an optional message. Both come from the XML attributes
 * titulo and mensagem or are set later through the public setters.
 */
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;

namespace App.Droid.Utils.Componentes.Estados
{
    public class CarregamentoView : ConstraintLayout
    {
        private TextView _tvTitulo;
        private TextView _tvMensagem;
        private string _titulo;
        private string _mensagem;

        public CarregamentoView(Context context) : base(context)
        {
            InicializarView(context);
        }

        public CarregamentoView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InicializarView(context, attrs);
        }

        public CarregamentoView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InicializarView(context, attrs);
        }

        public CarregamentoView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InicializarView(context, attrs);
        }

        private void InicializarView(Context context, IAttributeSet attrs = null)
        {
            // Attributes are read only when the view is inflated from XML; views built in code
            // start with a null title and message.
            if (attrs != null)
            {
                var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.CarregamentoView, 0, 0);
                _titulo = typedArray.GetString(Resource.Styleable.CarregamentoView_titulo);
                _mensagem = typedArray.GetString(Resource.Styleable.CarregamentoView_mensagem);
                typedArray.Recycle();
            }

            ConfigurarViews(context);
        }

        private void ConfigurarViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // The child layout must be inflated before the text views are looked up.
            inflater?.Inflate(Resource.Layout.carregamento_padrao_layout, this);

            _tvTitulo = FindViewById<TextView>(Resource.Id.cv_tv_titulo);
            ConfigurarTitulo(_titulo);

            _tvMensagem = FindViewById<TextView>(Resource.Id.cv_tv_mensagem);
            ConfigurarMensagem(_mensagem);
        }

        /// <summary>
        /// The title is assigned as given and never hidden, so a null or empty value leaves a blank
        /// but visible title.
        /// </summary>
        public void ConfigurarTitulo(string titulo)
        {
            _tvTitulo.Text = titulo;
        }

        /// <summary>
        /// The message view is hidden when the text is null or empty, and its previous text is kept
        /// rather than cleared.
        /// </summary>
        public void ConfigurarMensagem(string mensagem)
        {
            var preenchido = !string.IsNullOrEmpty(mensagem);
            _tvMensagem.ExibirView(preenchido);
            if (preenchido)
            {
                _tvMensagem.Text = mensagem;
            }
        }
    }
}
