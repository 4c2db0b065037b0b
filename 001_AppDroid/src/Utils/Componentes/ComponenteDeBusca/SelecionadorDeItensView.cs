/*
 * Provides a form field that shows the chosen options as text and launches the item search screen.
 * Clicking the text, or the end icon while nothing is chosen, fills a reusable Intent with the
 * selector type, an optional JSON query configuration and the page title. The intent goes to
 * OnSelectorClickListener subscribers rather than being started here. The host passes the returned
 * intent to OnActivityResultSeletor, which replaces the selection with the JSON list under
 * ComponenteDeBuscaChave. It also rewrites the text, updates any attached configuration and raises
 * OnItemSelectedListener. Once something is chosen, the end icon acts as a clear button.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.ConstraintLayout.Widget;
using AndroidX.Core.Content;
using Core.Infraestrutura;
using Google.Android.Material.TextField;
using JetBrains.Annotations;
using Newtonsoft.Json;
using App.Droid.Clientes.NovaEdicaoCliente.Seletores;
using App.Droid.Pedidos.EdicaoPedidoConfigurarSeletores;
using App.Droid.Utils.ActivityBase;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca;
using App.Droid.Utils.Componentes.ComponenteDeBusca.FragmentDeBusca.Modelo;
using R = App.Droid.Resource;

namespace App.Droid.Utils.Componentes.ComponenteDeBusca
{
    public class SelecionadorDeItensView : ConstraintLayout, View.IOnClickListener
    {
        /// <summary>
        /// Intent extra keys shared with ComponenteDeBuscaFragment, which reads them back in
        /// OnCreate.
        /// </summary>
        public static string TipoDoSelecionador = "TipoDoSelecionador";
        public static string RegistroConsultar = "RegistroConsultar";
        public static string TitudoDaPagina = "TitudoDaPagina";
        /// <summary>
        /// Placeholder text meaning nothing is chosen; a Descricao equal to it, or empty, counts as
        /// an empty field.
        /// </summary>
        public static string ValorNaoSelecionado = "---------";

        private TextInputEditText _edtText;
        private TextInputLayout _edtTextInputLayout;
        public String Descricao { get; private set; }
        /// <summary>
        /// Built once in ConfigurarView and reused on every click; PutExtra replaces earlier values
        /// stored under the same key.
        /// </summary>
        public Intent Intent { get; private set; }
        private int _endImage;
        private int _startImage;
        private string _hint = "";
        private SelecionadorTipo _tipo;
        /// <summary>
        /// Enabling or disabling acts only on the inner text field, not on this layout.
        /// </summary>
        public override bool Enabled
        {
            get => _edtText.Enabled;
            set => _edtText.Enabled = value;
        }
        [Obsolete("Utilizar a propriedade Configuracao")]
        public EdicaoPedidoConfigurarSeletores ConsultarOpcoes { get; private set; }
        public IConsultarOpcoes Configuracao { get; private set; }
        public event EventHandler<List<OptionModel>> OnItemSelectedListener;
        public event EventHandler AoLimparClickListener;
        public event EventHandler<Intent> OnSelectorClickListener;

        /// <summary>
        /// Replaced by the picker's result, appended to by NotificarCarregarDados and emptied by
        /// LimparCampo.
        /// </summary>
        private List<OptionModel> _itensSelecionados = new List<OptionModel>();

        public SelecionadorDeItensView([NotNull] Context context) : base(context)
        {
            InicializarView(context);
        }

        public SelecionadorDeItensView([NotNull] Context context, IAttributeSet attrs) : base(context, attrs)
        {
            InicializarView(context, attrs);
        }

        public SelecionadorDeItensView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr)
        {
            InicializarView(context, attrs);
        }

        public SelecionadorDeItensView([NotNull] Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes)
        {
            InicializarView(context, attrs);
        }

        protected SelecionadorDeItensView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(
            javaReference, transfer)
        {
        }

        private void InicializarView(Context context, IAttributeSet attrs = null)
        {
            if (attrs != null)
            {
                var typedArray = context.ObtainStyledAttributes(attrs, R.Styleable.SelecionadorDeItemView, 0, 0);
                Array values = Enum.GetValues(typeof(SelecionadorTipo));
                // The tipo attribute is used as an index into the enum values, so 0 gives SINGLE
                // and 1 gives MULTIPLE; Array.GetValue throws for an index outside that range.
                var date = typedArray.GetInt(R.Styleable.SelecionadorDeItemView_tipo, 0);
                _tipo = (SelecionadorTipo)(values.GetValue(date));
                Descricao = typedArray.GetString(R.Styleable.SelecionadorDeItemView_descricao);
                _hint = typedArray.GetString(R.Styleable.SelecionadorDeItemView_hint);
                // Without the attribute, the end icon defaults to the chevron; the start icon
                // defaults to 0.
                _endImage = typedArray.GetInt(R.Styleable.SelecionadorDeItemView_endImage, R.Drawable.ic_chevron_right);
                _startImage = typedArray.GetInt(R.Styleable.SelecionadorDeItemView_startImage, 0);
                typedArray.Recycle();
            }
            ConfigurarView(context);
        }

        private void ConfigurarView(Context context)
        {
            // The layout must be inflated before the FindViewById calls, and each child must be
            // found before the setter that uses it.
            LayoutInflater inflater = (LayoutInflater)context.GetSystemService(Context.LayoutInflaterService);
            inflater?.Inflate(R.Layout.selecionador_de_item, this);
            _edtText = FindViewById<TextInputEditText>(R.Id.TIE_text);
            ConfigurarTextoInicial(Descricao); 
            _edtTextInputLayout = FindViewById<TextInputLayout>(R.Id.TIE_text_input_layout);
            AdicionarIconeNoFim(_endImage);
            _edtTextInputLayout.SetStartIconDrawable(_startImage);

            ConfigurarHint(_hint);
            Intent = new Intent(Context, typeof(ActivityComNavegacaoBase));

            _edtText.Click += (sender, args) =>
            {
                OnClickEditText(Intent);
            };
        }

        public List<OptionModel> GetItensSelecionados() => _itensSelecionados;

        /// <summary>
        /// Builds the field text from the options. Null or no options shows the placeholder and
        /// returns before touching Descricao or the icon; [A, B] becomes "A, B" and [A] becomes
        /// "A".
        /// </summary>
        public void ConfigurarDescricao(List<OptionModel> value)
        {
            if (value == null || value.None())
            {
                _edtText.Text = ValorNaoSelecionado;
                return;
            }

            if (value.Count > 1)
            {
                var convertToItem = value.Select(it => it.Option);
                Descricao = string.Join(", ", convertToItem);
            }
            else
            {
                Descricao = value[0].Option;
            }

            _edtText.Text = Descricao;
            ConfigurarIconeDeRemocao();
        }

        /// <summary>
        /// Uses the same check as OnClick: the chevron shows while nothing is chosen and a tinted
        /// cancel icon shows once something is.
        /// </summary>
        private void ConfigurarIconeDeRemocao()
        {
            if (Descricao == ValorNaoSelecionado || Descricao == string.Empty)
            {
                _edtTextInputLayout.SetEndIconDrawable(R.Drawable.ic_chevron_right);
            }
            else
            {
                _edtTextInputLayout.SetEndIconDrawable(R.Drawable.ic_cancelar);
                var colorStateList = ColorService.ObterColorStateList(_edtTextInputLayout.Context, R.Color.peltaro_primary);
                _edtTextInputLayout.SetEndIconTintList(colorStateList);
            }
        }

        /// <summary>
        /// Sets Descricao to empty rather than the placeholder, and both count as nothing chosen.
        /// The icon is not changed here, so OnClick calls ConfigurarIconeDeRemocao afterwards.
        /// </summary>
        public void LimparCampo()
        {
            _edtText.Text = ValorNaoSelecionado;
            Descricao = string.Empty;
            _itensSelecionados.Clear();
        }

        /// <summary>
        /// Appends rather than replaces, so passing option A twice shows "A, A".
        /// </summary>
        public void NotificarCarregarDados(OptionModel option)
        {
            if (option == null)
            {
                return;
            }

            _itensSelecionados.Add(option);
            ConfigurarDescricao(_itensSelecionados);
        }

        public void NotificarCarregarDados(List<OptionModel> option)
        {
            if (option == null)
            {
                return;
            }

            _itensSelecionados.AddRange(option);
            ConfigurarDescricao(_itensSelecionados);
        }

        public void AdicionarIconeNoFim(int drawable)
        {
            // This view is the click listener, so a tap on the end icon is handled by OnClick.
            _edtTextInputLayout.SetEndIconDrawable(drawable);
            _edtTextInputLayout.SetEndIconOnClickListener(this);
        }

        private void OnClickEditText(Intent intent)
        {
            // An enum's hash code is its underlying value, so this sends the int that the fragment
            // casts back to SelecionadorTipo.
            intent.PutExtra(TipoDoSelecionador, _tipo.GetHashCode());
            // Both configurations write the same extra; when both are set, Configuracao's JSON is
            // written last and is the one sent.
            if (ConsultarOpcoes != null)
            {
                intent.PutExtra(RegistroConsultar, JsonConvert.SerializeObject(ConsultarOpcoes));
            }

            if (Configuracao != null)
            {
                intent.PutExtra(RegistroConsultar, JsonConvert.SerializeObject(Configuracao));
            }

            // With no hint, no title extra is sent and the search screen falls back to its default
            // title.
            if (!string.IsNullOrEmpty(_hint))
            {
                intent.PutExtra(TitudoDaPagina, _hint);
            }

            OnSelectorClickListener?.Invoke(this, intent);
        }

        /// <summary>
        /// Overrides the type read from XML; the new value is sent on the next click.
        /// </summary>
        public void InferirTipoDoSelecionador(SelecionadorTipo tipo)
        {
            _tipo = tipo;
        }

        public void ConfigurarTextoInicial(string text)
        {
            if (Descricao != text)
            {
                Descricao = text;
            }
            _edtText.Text = text;
        }

        /// <summary>
        /// The hint also becomes the search screen title through OnClickEditText.
        /// </summary>
        public void ConfigurarHint(string text)
        {
            if (_hint != text)
            {
                _hint = text;
            }
            _edtTextInputLayout.Hint = text;
        }

        /// <summary>
        /// Passing false hides any error shown.
        /// </summary>
        public void ExibirOuEsconderErro(bool value, string resultadoMensagem = null)
        {
            if (value)
                _edtTextInputLayout.Error = resultadoMensagem ?? "Campo obrigatório";
            else
                _edtTextInputLayout.Error = null;
        }

        public void OnActivityResultSeletor(Intent intent, Result result)
        {
            // Any result but Ok, such as a cancelled picker, leaves the current selection as it
            // was.
            if (result != Result.Ok)
            {
                return;
            }

            AtribuirIntentResult(intent);
        }

        private void AtribuirIntentResult(Intent data)
        {
            var returnString = data.GetStringExtra(ComponenteDeBuscaFragment.ComponenteDeBuscaChave);
            // If the key holds no list, nothing changes and no event is raised.
            if (returnString != null)
            {
                // Replaces the list with the returned one. Text and configurations are updated
                // before subscribers are told, so handlers see the final state.
                _itensSelecionados = JsonConvert.DeserializeObject<List<OptionModel>>(returnString);
                ConfigurarDescricao(_itensSelecionados);
                ConsultarOpcoes?.AtualizarSelecionados(_itensSelecionados);
                Configuracao?.AtualizarSelecionados(_itensSelecionados);
                OnItemSelectedListener?.Invoke(this, _itensSelecionados);
            }
        }

        [Obsolete("Utilizar SelecionadorListiner(IConsultarOpcoes configurarSeletores)")]
        public void AtribuirListener(EdicaoPedidoConfigurarSeletores configurarSeletores)
        {
            ConsultarOpcoes = configurarSeletores;
        }

        public void AdicionarClasseConfiguracaoSeletor(IConsultarOpcoes configurarSeletores)
        {
            Configuracao = configurarSeletores;
        }

        public void OnClick(View v)
        {
            // On a tap of the end icon, opens the picker while nothing is chosen. Otherwise it
            // clears the field, restores the chevron and raises AoLimparClickListener.
            if (Descricao == ValorNaoSelecionado || Descricao == string.Empty)
            {
                OnClickEditText(Intent);
            }
            else
            {
                LimparCampo();
                ConfigurarIconeDeRemocao();
                AoLimparClickListener?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Member order matters: both the XML attribute and the intent extra identify the type by
        /// position, SINGLE as 0 and MULTIPLE as 1.
        /// </summary>
        public enum SelecionadorTipo
        {
            SINGLE, MULTIPLE
        }
    }
}
