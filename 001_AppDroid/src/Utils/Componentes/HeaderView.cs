/*
 * Draws a header inflated from header_view_layout with a company name, a UserView holding an
 * avatar and a name, and an arrow icon. Construction reads optional XML attributes into fields.
 * ConfigurarViews then inflates the layout, applies those fields to the children and keeps
 * references to them. The public setters use those references afterwards to change the
 * collaborator, the company name or the arrow direction.
 */
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using JetBrains.Annotations;

namespace App.Droid.Utils.Componentes
{
    public class HeaderView : ConstraintLayout
    {
        private Color _backgroundColor;
        private Color _textColor;
        private string _text;
        private Drawable _user_image;
        private string _user_name;

        private ImageView _ivSeta;
        private TextView _tvNomeDaEmpresa;
        private UserView userView;

        private void Inicializacao(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                // The attribute positions read are 0 background colour, 1 user image, 3 text
                // colour, 4 company text and 5 user name. A missing background falls back to
                // purple and a missing text colour to white.
                TypedArray styled_attrs = context.ObtainStyledAttributes(attrs, Resource.Styleable.HeaderView, 0, 0);

                _backgroundColor = styled_attrs.GetColor(0, Color.Purple.ToArgb());
                _textColor = styled_attrs.GetColor(3, Color.White.ToArgb());
                _text = styled_attrs.GetString(4);
                _user_image = styled_attrs.GetDrawable(1);
                _user_name = styled_attrs.GetString(5);
            }

            // When attrs is null the fields keep their defaults, and the null text and image
            // values are passed on to the views unchanged.
            ConfigurarViews(context);
        }
        
        private void ConfigurarViews(Context context)
        {
            var inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater?.Inflate(Resource.Layout.header_view_layout, this);

            // Only this root lookup is null-conditional. The layout must contain tv_nome_empresa
            // and linear_layout_usuario, because their results are used directly.
            var parentConstraintLayout = FindViewById<ConstraintLayout>(Resource.Id.root_constraint_layout);
            parentConstraintLayout?.SetBackgroundColor(_backgroundColor);

            _tvNomeDaEmpresa = FindViewById<TextView>(Resource.Id.tv_nome_empresa);
            _tvNomeDaEmpresa.SetTextColor(_textColor);
            _tvNomeDaEmpresa.Text = _text;

            userView = FindViewById<UserView>(Resource.Id.linear_layout_usuario);
            userView.AdicionarImagem(_user_image);
            userView.AdicionarTexto(_user_name);

            _ivSeta = FindViewById<ImageView>(Resource.Id.iv_seta);
        }
        
        /// <summary>
        /// A resource id of 0 means no image was given, so the current avatar is kept and only the
        /// name changes.
        /// </summary>
        public void ConfigurarColaborador(string nome, [AndroidX.Annotations.DrawableRes] int imagem = 0)
        {
            if (imagem != 0)
                userView.AdicionarImagem(imagem);
            userView.AdicionarTexto(nome);
        }

        public void AdicionarNomeDaEmpresa(string valor)
        {
            _tvNomeDaEmpresa.Text = valor;
        }

        public void MudarDirecaoDaSeta(bool estaAberto)
        {
            // An open state shows the up arrow and a closed state the down arrow.
            var imgId = estaAberto ? Resource.Drawable.ic_arrowup_default24 : Resource.Drawable.ic_arrowdown_default24;
            _ivSeta.SetImageResource(imgId);
        }
        
        

        protected HeaderView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        { }

        public HeaderView([NotNull] Context context) : base(context)
        {
            Inicializacao(context);
        }

        public HeaderView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Inicializacao(context, attrs);
        }

        public HeaderView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            Inicializacao(context, attrs);
        }

        public HeaderView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            Inicializacao(context, attrs);
        }
    }
}
