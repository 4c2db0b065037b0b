/*
 * Shows an error state made of a tinted icon, a title, a message and an optional action button.
 * Each comes from XML attributes or is set through the public setters. Title, message and button
 * are hidden when their text is null or empty. A click on the button is forwarded as the
 * parameterless AcaoBotao event.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Graphics.Drawable;
using App.Droid.Extensions;

namespace App.Droid.Utils.Componentes.Estados
{
    public class ErroView : ConstraintLayout
    {
        private ImageView _ivIcone;
        private TextView _tvTitulo;
        private TextView _tvMensagem;
        private BotaoPeltaro _btmAcao;

        /// <summary>
        /// Values read from XML are held here until ConfigurarViews has found the child views that
        /// show them.
        /// </summary>
        private Drawable _icone;
        private string _titulo;
        private string _mensagem;
        private string _textoBotao;

        /// <summary>
        /// Raised on every button click; nothing happens when no one has subscribed.
        /// </summary>
        public event Action AcaoBotao;

        public ErroView(Context context) : base(context)
        {
            InicializarView(context);
        }

        public ErroView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InicializarView(context, attrs);
        }

        public ErroView(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InicializarView(context, attrs);
        }

        public ErroView(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InicializarView(context, attrs);
        }

        private void InicializarView(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                var typedArray = context.ObtainStyledAttributes(attrs, Resource.Styleable.ErroView, 0, 0);
                _icone = typedArray.GetDrawable(Resource.Styleable.ErroView_icone);
                _titulo = typedArray.GetString(Resource.Styleable.ErroView_titulo);
                _mensagem = typedArray.GetString(Resource.Styleable.ErroView_mensagem);
                _textoBotao = typedArray.GetString(Resource.Styleable.ErroView_botao);
                typedArray.Recycle();
            }

            ConfigurarViews(context);
        }

        private void ConfigurarViews(Context context)
        {
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            // Inflation must come first, because each Configurar call below writes to the view
            // found just before it.
            inflater?.Inflate(Resource.Layout.erro_padrao_layout, this);

            _ivIcone = FindViewById<ImageView>(Resource.Id.ep_iv_icone);
            ConfigurarIcone(_icone);

            _tvTitulo = FindViewById<TextView>(Resource.Id.ep_tv_titulo);
            ConfigurarTitulo(_titulo);

            _tvMensagem = FindViewById<TextView>(Resource.Id.ep_tv_mensagem);
            ConfigurarMensagem(_mensagem);

            _btmAcao = FindViewById<BotaoPeltaro>(Resource.Id.ep_btt_acao);
            ConfigurarBotao(_textoBotao);
        }

        public void ConfigurarIcone(Drawable icone)
        {
            // A null icon returns early and keeps whatever image the layout already shows.
            if (icone == null)
            {
                return;
            }

            var color = Context.ObterCor(Resource.Color.color_primary_normal);
            // The drawable is wrapped so the color_primary_normal tint can be applied through
            // DrawableCompat.
            var drawable = DrawableCompat.Wrap(icone);
            DrawableCompat.SetTint(drawable, color);

            _ivIcone.SetImageDrawable(drawable);
        }

        /// <summary>
        /// Resolves a drawable resource id and passes it through the same null check and tint.
        /// </summary>
        public void ConfigurarIcone(int icone)
        {
            ConfigurarIcone(Context.Resources.GetDrawable(icone));
        }

        public void ConfigurarTitulo(string titulo)
        {
            var preenchido = !string.IsNullOrEmpty(titulo);
            _tvTitulo.ExibirView(preenchido);
            if (preenchido)
            {
                _tvTitulo.Text = titulo;
            }
        }

        public void ConfigurarMensagem(string mensagem)
        {
            var preenchido = !string.IsNullOrEmpty(mensagem);
            _tvMensagem.ExibirView(preenchido);
            if (preenchido)
            {
                _tvMensagem.Text = mensagem;
            }
        }

        public void ConfigurarBotao(string textoBotao)
        {
            // No text hides the button and leaves any earlier subscription in place.
            var preenchido = !string.IsNullOrEmpty(textoBotao);
            _btmAcao.ExibirView(preenchido);
            if (preenchido)
            {
                _btmAcao.ConfigurarBotao(textoBotao, true);
                // Every button that is shown gets the secondary theme.
                _btmAcao.ConfigurarTema(BotaoPeltaro.TemaBotaoPeltaro.Secondary);

                // Removing before adding keeps exactly one subscription however often this runs;
                // removing a handler that is absent does nothing.
                _btmAcao.OnButtonClickListener -= CliqueBotaoPeltaro;
                _btmAcao.OnButtonClickListener += CliqueBotaoPeltaro;
            }
        }

        /// <summary>
        /// Drops the click arguments and forwards only the fact of the click.
        /// </summary>
        private void CliqueBotaoPeltaro(object o, BotaoPeltaro.OnButtonClickArgs onButtonClickArgs)
        {
            AcaoBotao?.Invoke();
        }
    }
}
