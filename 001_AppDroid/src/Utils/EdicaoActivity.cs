/*
 * Base screen for editing one record of type T. The record is loaded from MobileBD by the id
 * passed in the intent, or created new when no positive id is passed. OnCreate sets the layout and
 * toolbar and checks the session, then lets the subclass register its fields and load data. Field
 * registration stores validation rules in dictionaries keyed by view, and ValidarDados runs them
 * on save, shows errors and brings the first invalid field into view. Save, delete and back all
 * set the activity result with the intent and finish. The AdicionarCampo group keeps a growing
 * list of repeatable input rows.
 */
#region

using System;
using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using AndroidX.AppCompat.App;
using AndroidX.AppCompat.Widget;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using App.Droid.Extensions;
using Core.CasasDecimais;
using Core.Contatos;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.UI;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Core.Infraestrutura.Validacao.Interfaces;
using Newtonsoft.Json;
using Switch = Android.Widget.Switch;
using TextView = Android.Widget.TextView;

#endregion

namespace App.Droid.Utils
{
    [Activity(Label = "EdicaoActivity")]
    public abstract class EdicaoActivity<T> : AppCompatActivity where T : class, IModel, new()
    {
        /// <summary>
        /// Intent extra holding the record id; a missing extra or 0 means a new record.
        /// </summary>
        public const string ChaveParametroRegistroId = "RegistroID";
        protected T registro;

        protected Button _botaoSalvar;
        protected Button _botaoExcluir;

        /// <summary>
        /// Set on the first back press so the result is set and base back handling runs only once.
        /// </summary>
        private bool _fechouActivity;

        protected ScrollView _scrollViewCadastro;
        private LinearLayout _painelCadastro;

        /// <summary>
        /// Rules per text field; a field absent from this dictionary is not validated.
        /// </summary>
        protected Dictionary<EditText, List<IValidacaoCampo>> ValidacoesEditText;
        private Dictionary<Spinner, List<IValidacaoCampo>> _validacoesSpinner;
        /// <summary>
        /// Decimal places per masked numeric field, read by MascaraNumerico and the focus handler
        /// for every change.
        /// </summary>
        private Dictionary<EditText, int> _casasDecimaisEditText;
        /// <summary>
        /// Error labels inserted into the layout for non-EditText views, kept so
        /// LimparErrosValidacao can remove them.
        /// </summary>
        private List<TextView> _errosValidacao;

        protected EdicaoActivityCampoDataHoraHelper _campoDataHoraHelper;

        /// <summary>
        /// Default rule lists given to repeatable email and phone rows that CampoDigitado adds in
        /// client edit mode.
        /// </summary>
        protected List<IValidacaoCampo> ListaValidacaoCamposPadraoParaEmail;
        protected List<IValidacaoCampo> ListaValidacaoCamposPadraoParaTelefone;

        /// <summary>
        /// Buscar o layout é utilizado no onCreate
        /// </summary>
        /// <returns></returns>
        protected abstract int BuscarLayout();

        /// <summary>
        /// ConfigurarCampos é utilizado no onCreate para adicionar as validações dos campos
        /// </summary>
        protected abstract void ConfigurarCampos();

        /// <summary>
        /// Método que passa como parâmetro o registro
        /// </summary>
        /// <param name="registro">registro</param>
        protected abstract void CarregarDados(T registro);

        /// <summary>
        /// Called only after ValidarDados passes; registro.ID is read right after it returns and
        /// sent back in the result intent.
        /// </summary>
        protected abstract void SalvarRegistro(T registro);

        /// <summary>
        /// Consulted only for existing records (id &gt; 0) to decide whether the delete button is
        /// shown.
        /// </summary>
        protected abstract bool PermiteExcluir(T registro);

        /// <summary>
        /// Runs after the user confirms in the delete dialog, followed by result Ok and Finish.
        /// </summary>
        protected abstract void ExcluirRegistro(T registro);

        #region Activity methods

        protected override void OnCreate(Bundle bundle)
        {
            // Runs before base.OnCreate and SetContentView, so autofill is excluded for the window
            // and its descendants from the start.
            DesabilitaAutoFillParaEvitarBugDoMotoX4ComAndroid8();
            // Window features have to be requested before content is set.
            base.RequestWindowFeature(WindowFeatures.NoTitle);
            base.OnCreate(bundle);
            SetContentView(BuscarLayout());
            var toolbar = FindViewById<AndroidX.AppCompat.Widget.Toolbar>(Resource.Id.toolbar);
            if (toolbar != null)
            {
                SetSupportActionBar(toolbar);
                SupportActionBar.SetHomeAsUpIndicator(Resource.Drawable.ic_arrow_back);
                SupportActionBar.SetDisplayHomeAsUpEnabled(true);
            }

            // Created before the session check, so it exists even when OnCreate returns early.
            _campoDataHoraHelper = new EdicaoActivityCampoDataHoraHelper(this);

            // If the session check fails, OnCreate stops here, leaving the record, buttons and
            // rule dictionaries unset.
            if (!this.VerificarSessao())
                return;

            // Example: extra 12 loads item 12 from the local database; a missing extra gives 0 and
            // a fresh new T().
            var id = Intent.GetIntExtra(ChaveParametroRegistroId, 0);
            registro = id > 0 ? MobileBD.bd.GetItem<T>(id) : new T();

            _botaoExcluir = FindViewById(Resource.Id.botaoExcluir) as Button;
            if (_botaoExcluir != null)
            {
                _botaoExcluir.Click += BotaoExcluirClicado;
                // Visible only for an existing record that the subclass allows deleting.
                _botaoExcluir.Visibility = id > 0 && PermiteExcluir(registro) ? ViewStates.Visible : ViewStates.Gone;
            }

            _scrollViewCadastro = FindViewById(Resource.Id.scrollViewCadastro) as ScrollView;

            _painelCadastro = FindViewById(Resource.Id.painelCadastro) as LinearLayout;

            // These collections must exist before ConfigurarCampos, because the Campo* methods
            // write into them.
            ValidacoesEditText = new Dictionary<EditText, List<IValidacaoCampo>>();
            _validacoesSpinner = new Dictionary<Spinner, List<IValidacaoCampo>>();
            _casasDecimaisEditText = new Dictionary<EditText, int>();
            _errosValidacao = new List<TextView>();

            ListaValidacaoCamposPadraoParaEmail = new List<IValidacaoCampo>()
            {
                new ValidacaoEmail(),
                new ValidacaoTexto {TamanhoMaximo = 75}
            };

            ListaValidacaoCamposPadraoParaTelefone = new List<IValidacaoCampo>()
            {
                new ValidacaoTelefone(30)
            };

            // An IAsyncActivity subclass performs both steps itself; otherwise fields are
            // configured before data is loaded, so input types and masks are in place when values
            // are set.
            var synchonuousActivity = this as IAsyncActivity;
            if (synchonuousActivity != null)
            {
                synchonuousActivity.ConfigurarCamposECarregarDados();
            }
            else
            {
                ConfigurarCampos();
                CarregarDados(registro);
            }
        }

        protected override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            // Writes the current id into the intent that OnCreate reads the id from.
            Intent.PutExtra(EdicaoActivity<T>.ChaveParametroRegistroId, registro.ID);
        }

        private void DesabilitaAutoFillParaEvitarBugDoMotoX4ComAndroid8()
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.O)
                this.Window.DecorView.ImportantForAutofill = ImportantForAutofill.NoExcludeDescendants;
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The toolbar up arrow goes through the same single-run back handling.
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    break;
                case Resource.Id.botao_salvar:
                    // Runs the same path as the save button, with null sender and arguments.
                    BotaoSalvarClicado(null, null);
                    break;
            }
            // Every item, handled or not, is also passed to the base implementation.
            return base.OnOptionsItemSelected(item);
        }

        #endregion

        #region CamposValidacao
        /// <summary>
        /// Each Campo* method assigns through the indexer, so registering a field again replaces
        /// its earlier rule list.
        /// </summary>
        public void CampoTexto(EditText campo, params IValidacaoCampo[] validacoes)
        {
            campo.SetRawInputType(InputTypes.ClassText | InputTypes.TextFlagNoSuggestions);

            ValidacoesEditText[campo] = validacoes.ToList();
        }
        protected void CampoSenha(EditText campo, params IValidacaoCampo[] validacoes)
        {
            campo.SetRawInputType(InputTypes.MaskClass | InputTypes.TextFlagNoSuggestions);

            ValidacoesEditText[campo] = validacoes.ToList();
        }

        protected void CampoTextoLongo(EditText campo, params IValidacaoCampo[] validacoes)
        {
            campo.SetRawInputType(InputTypes.TextFlagMultiLine | InputTypes.ClassText | InputTypes.TextFlagCapSentences | InputTypes.TextFlagNoSuggestions);

            ValidacoesEditText[campo] = validacoes.ToList();
        }

        /// <summary>
        /// Leaves the input type from the layout untouched and only records rules.
        /// </summary>
        protected void CampoTextoLongoSemInputType(EditText campo, params IValidacaoCampo[] validacoes)
        {
            ValidacoesEditText[campo] = validacoes.ToList();
        }

        protected void CampoEmail(EditText campo, params IValidacaoCampo[] validacoes)
        {
            campo.SetRawInputType(InputTypes.ClassText | InputTypes.TextVariationEmailAddress | InputTypes.TextFlagNoSuggestions);

            ValidacoesEditText[campo] = validacoes.ToList();
        }

        protected void CampoNumerico(EditText campo, params IValidacaoCampo[] validacoes)
        {
            campo.SetRawInputType(InputTypes.ClassNumber | InputTypes.NumberFlagDecimal);

            ValidacoesEditText[campo] = validacoes.ToList();
        }

        /// <summary>
        /// Uses the phone keyboard for masked decimals. The mask handler is detached before being
        /// attached, so repeated calls do not stack TextChanged handlers.
        /// </summary>
        protected void CampoNumericoMascara(EditText campo, int casas, params IValidacaoCampo[] validacoes)
        {
            campo.SetRawInputType(InputTypes.ClassPhone);

            ValidacoesEditText[campo] = validacoes.ToList();
            _casasDecimaisEditText[campo] = casas;
            campo.TextChanged -= MascaraNumerico;
            campo.TextChanged += MascaraNumerico;

            campo.FocusChange += (sender, e) =>
            {
                if (e.HasFocus)
                {
                    // On focus the caret goes to the end, and an empty field becomes a formatted
                    // zero with this field's decimal places.
                    campo.SetSelection(campo.Text.Length);
                    if (campo.Text == string.Empty)
                        campo.Text = Formatacao.NumeroDecimal("0", _casasDecimaisEditText[campo]);
                }
            };
        }

        public void AplicarMascaraDecimal(CamposEnum campo, EditText editText, params IValidacaoCampo[] validacoes)
        {
            // Masking is handled by the extension method keyed by CamposEnum; only the rules are
            // stored here.
            editText.AplicarMascaraDecimal(campo, this);
            ValidacoesEditText[editText] = validacoes.ToList();
        }

        /// <summary>
        /// Detaches itself while rewriting Text, because setting Text raises TextChanged again and
        /// would re-enter. It reattaches afterwards and moves the caret to the end so digits are
        /// always typed at the right.
        /// </summary>
        protected void MascaraNumerico(object sender, Android.Text.TextChangedEventArgs e)
        {
            var editText = sender as EditText;

            editText.TextChanged -= MascaraNumerico;

            try
            {
                // On OverflowException the text is left as typed and the handler still reattaches
                // below.
                editText.Text = Formatacao.NumeroDecimal(editText.Text, _casasDecimaisEditText[editText]);
            }
            catch (OverflowException)
            {
                //acontece que qdo perde o foco, covnerte o nro para double digit e gera o overflow
            }

            editText.SetSelection(editText.Text.Length);
            editText.TextChanged += MascaraNumerico;
        }

        protected void CampoData(EditText campo, string nome, int campoId, params IValidacaoCampo[] validacoes)
        {
            // Rules are stored here; picker behaviour is set up by the helper using the name and
            // campoId.
            ValidacoesEditText[campo] = validacoes.ToList();
            _campoDataHoraHelper.CampoData(campo, nome, campoId);
        }

        protected void CampoHora(EditText campo, string nome, int campoId, params IValidacaoCampo[] validacoes)
        {
            ValidacoesEditText[campo] = validacoes.ToList();
            _campoDataHoraHelper.CampoHora(campo, nome, campoId);
        }

        protected void CampoSpinner(Spinner spinner)
        {
            // This overload only installs the text colour listener; the spinner gets no rules and
            // is skipped by ValidarDados.
            spinner.OnItemSelectedListener = new CustomOnItemSelectedListener();
        }

        protected void CampoSpinner(Spinner spinner, params IValidacaoCampo[] validacoes)
        {
            spinner.OnItemSelectedListener = new CustomOnItemSelectedListener();

            // Makes the spinner focusable, so ValidarDados can focus it when it is the first
            // invalid field.
            SpinnerFocusBehaviourHandler.RegistrarComportamentoFocavel(spinner);

            _validacoesSpinner[spinner] = validacoes.ToList();
        }

        protected void DesativarCampo(EditText campo)
        {
            // Only drops the rules; the view stays on screen.
            ValidacoesEditText.Remove(campo);
        }
        #endregion

        #region Eventos de controle
        private void BotaoCancelarClicado(object sender, EventArgs e)
        {
            OnBackPressed();
        }

        public override void OnBackPressed()
        {
            if (!_fechouActivity)
            {
                _fechouActivity = true;

                Intent.PutExtra(ChaveParametroRegistroId, registro.ID);
                SetResult(Result.Canceled, Intent);

                base.OnBackPressed();
            }
        }

        protected virtual void BotaoSalvarClicado(object sender, EventArgs e)
        {
            // The result becomes Ok only when every rule passes and the record has been saved.
            if (ValidarDados())
            {
                SalvarRegistro(registro);

                Intent.PutExtra(ChaveParametroRegistroId, registro.ID);
                SetResult(Result.Ok, Intent);

                Finish();
            }
        }

        protected virtual bool ValidarDados()
        {
            // Errors from a previous attempt are cleared first. Every field is checked so that all
            // errors are shown, but only the first rule failure per field is shown, and only the
            // first invalid field is focused. Text fields are checked before spinners, so an
            // invalid text field takes focus first.
            LimparErrosValidacao();
            bool retorno = true;
            bool puloPraPrimeiroCampoInvalido = true;

            // Keys are copied to an array and each is rechecked, so the loop never enumerates the
            // live dictionary and skips keys that are no longer present.
            foreach (var campo in ValidacoesEditText.Keys.ToArray())
            {
                if (ValidacoesEditText.ContainsKey(campo))
                {
                    foreach (var validacao in ValidacoesEditText[campo])
                    {
                        var erroValidacao = validacao.Validar(campo.Text);
                        if (erroValidacao != null)
                        {
                            MostrarErroValidacao(campo, erroValidacao);
                            retorno = false;

                            if (puloPraPrimeiroCampoInvalido)
                            {
                                MostrarCampoScroll(campo);
                                puloPraPrimeiroCampoInvalido = false;
                            }

                            break;
                        }
                    }
                }
            }

            foreach (var campo in _validacoesSpinner)
            {
                foreach (var validacao in campo.Value)
                {
                    // Position 0 counts as no selection and validates as an empty string; any
                    // other position is passed as its index text, for example 3 becomes "3".
                    string textoValidacao = campo.Key.SelectedItemPosition != 0 ? campo.Key.SelectedItemPosition.ToString() : string.Empty;
                    var erroValidacao = validacao.Validar(textoValidacao);
                    if (erroValidacao != null)
                    {
                        MostrarErroValidacao(campo.Key, erroValidacao);
                        retorno = false;

                        if (puloPraPrimeiroCampoInvalido)
                        {
                            SpinnerFocusBehaviourHandler.FocarSpinnerSemAtivarSelecao(campo.Key);
                            puloPraPrimeiroCampoInvalido = false;
                        }

                        break;
                    }
                }
            }

            return retorno;
        }

        /// <summary>
        /// Walks up at most 10 ancestors looking for the one that is a direct child of the form
        /// panel, and uses its Top as the scroll target. If none is found, top stays 0 and the form
        /// scrolls to the top.
        /// </summary>
        protected void MostrarCampoScroll(View campo)
        {
            if (_scrollViewCadastro != null && _painelCadastro != null)
            {
                int top = 0;
                int tentativas = 0;

                var item = campo;
                while (item != null && tentativas < 10)
                {
                    if (item.Parent as LinearLayout == _painelCadastro)
                    {
                        top = item.Top;
                        break;
                    }
                    item = item.Parent as View;
                    tentativas++;
                }

                // This is an exact type check, so only a plain AppCompatSpinner takes this branch;
                // other views get a 10 pixel margin above them.
                if (campo.GetType() == typeof(AppCompatSpinner))
                {
                    View spinnnerView = (Spinner)campo;
                    spinnnerView.Focusable = true;
                    spinnnerView.FocusableInTouchMode = true;
                    spinnnerView.RequestFocus();
                }
                else if (_campoDataHoraHelper.EhCampoDataOuHora(campo))
                {
                    top -= 10;
                    _campoDataHoraHelper.RequestFocusWithoutPickerDialog(campo);
                }
                else
                {
                    top -= 10;
                    campo.RequestFocus();
                }
                // Negative targets are clamped. Example: top 5 minus 10 gives -5, so the form
                // scrolls to 0.
                _scrollViewCadastro.ScrollTo(0, top > 0 ? top : 0);
            }
        }

        protected void VoltarScrollTopo()
        {
            // No null check here, unlike MostrarCampoScroll; the scroll view must exist.
            _scrollViewCadastro.ScrollTo(0, 0);
        }

        //Essa sub-rotina ficou publica so para conseguir chama-la na area administrativa passando o formulario
        public void LimparErrosValidacao()
        {
            // Labels already detached from a parent are skipped by the null-conditional.
            foreach (var erro in _errosValidacao)
                (erro.Parent as ViewGroup)?.RemoveView(erro);

            _errosValidacao.Clear();
        }

        protected void MostrarErroValidacao(View campo, ErroValidacao erro)
        {
            // EditText uses its built-in error indicator; other views get a red 12sp label.
            if (campo is EditText)
            {
                (campo as EditText).Error = erro.Erro;
            }
            else
            {
                var label = new TextView(this);
                label.SetPadding(3, 0, 0, 20);

                label.Text = erro.Erro;
                label.SetTextColor(this.ObterCor(Resource.Color.Vermelho));
                label.SetTextSize(ComplexUnitType.Sp, 12);

                View item = campo;
                // Climbs LinearLayout ancestors until one is vertical, then inserts the label
                // right after the child on that path. If no vertical LinearLayout is found, the
                // label is tracked but never shown.
                while (true)
                {
                    LinearLayout pai = item.Parent as LinearLayout;
                    if (pai == null)
                        break;
                    if (pai.Orientation == Orientation.Vertical)
                    {
                        int index = pai.IndexOfChild(item);
                        pai.AddView(label, index + 1);
                        break;
                    }

                    item = pai;
                }

                _errosValidacao.Add(label);
            }
        }

        protected virtual void BotaoExcluirClicado(object sender, EventArgs e)
        {
            // Disabled while the dialog is open to block repeated taps, and re-enabled on any
            // answer other than Sim.
            _botaoExcluir.Enabled = false;
            var customDialog = new CustomDialog(this, TipoDialog.SimNao,
                Resources.GetString(Resource.String.mensagem_confirmacao_excluir),
                Resources.GetString(Resource.String.excluir),
                null, null, null);

            customDialog.BotaoClicado += (botao) =>
            {
                if (botao == TipoBotao.Sim)
                {
                    ExcluirRegistro(registro);

                    // Unlike save and back, no id is written to the intent before returning Ok.
                    SetResult(Result.Ok, Intent);
                    Finish();
                }
                else
                {
                    _botaoExcluir.Enabled = true;
                }
            };

            customDialog.Show();
        }
        #endregion

        /// <summary>
        /// Inflates one input row. Typing calls CampoDigitado, which may append a blank row;
        /// outside client mode, gaining focus calls CampoBlur, which prunes other blank rows. The
        /// row view is added to the panel through Post, but the field joins lista immediately, so
        /// lista can briefly hold a field not yet in the panel.
        /// </summary>
        protected void AdicionarCampo(LinearLayout painel, List<EditText> lista, int label, TipoCampo tipo, string dados, bool utilizandoEdicaoCliente, params IValidacaoCampo[] validacoes)
        {
            LayoutInflater layoutInflater = (LayoutInflater)GetSystemService(Context.LayoutInflaterService);
            var viewInflater = layoutInflater.Inflate(Resource.Layout.CadastroCampo, null);

            var customeEditText = viewInflater.FindViewById<EditText>(Resource.Id.textbox);
            var imageView = viewInflater.FindViewById<ImageView>(Resource.Id.tipoCampo);

            viewInflater.FindViewById<RelativeLayout>(Resource.Id.barraCampo).Click += (sender, e) =>
            {
                customeEditText.FocusableInTouchMode = true;
                customeEditText.RequestFocus();
            };

            customeEditText.Hint = Resources.GetString(label);
            customeEditText.Text = dados.Trim();
            customeEditText.SetSingleLine();
            customeEditText.TextChanged += (s, e) => CampoDigitado(painel, lista, label, tipo, utilizandoEdicaoCliente, validacoes);

            customeEditText.FocusChange += (s, e) =>
            {
                if (e.HasFocus && !utilizandoEdicaoCliente)
                    CampoBlur(painel, lista, label);
            };
            // Texto and TextoLongo keep the layout's icon; a value not listed here registers no
            // rules.
            switch (tipo)
            {
                case TipoCampo.Texto:
                    CampoTexto(customeEditText, validacoes);
                    break;
                case TipoCampo.TextoLongo:
                    CampoTextoLongo(customeEditText, validacoes);
                    break;
                case TipoCampo.Email:
                    CampoEmail(customeEditText, validacoes);
                    imageView.SetImageResource(Resource.Drawable.icon_email);
                    break;
                case TipoCampo.Numerico:
                    CampoNumerico(customeEditText, validacoes);
                    imageView.SetImageResource(Resource.Drawable.icone_telefone);
                    break;
            }

            painel.Post(() => painel.AddView(viewInflater));

            lista.Add(customeEditText);
        }

        protected void AdicionarCampo(LinearLayout painel, List<EditText> lista, int label, TipoCampo tipo, string dados, params IValidacaoCampo[] validacoes)
        {
            AdicionarCampo(painel, lista, label, tipo, dados, false, validacoes);
        }

        protected void CampoDigitado(LinearLayout painel, List<EditText> lista, int label, TipoCampo tipo, bool utilizandoEdicaoCliente, params IValidacaoCampo[] validacoes)
        {
            // A new blank row is added only when every existing row has text, which keeps at most
            // one trailing blank row during normal typing.
            if (!lista.Any(v => string.IsNullOrWhiteSpace(v.Text)))
            {
                if (!utilizandoEdicaoCliente)
                {
                    // This overload passes false, so rows added here are never in client edit
                    // mode.
                    AdicionarCampo(painel, lista, label, tipo, string.Empty, validacoes);
                }
                else
                {
                    // In client edit mode, text rows never grow, and new email and phone rows get
                    // the default rule lists instead of the ones passed in.
                    switch (tipo)
                    {
                        case TipoCampo.Texto:
                        case TipoCampo.TextoLongo:
                            break;
                        case TipoCampo.Email:
                            AdicionarCampo(painel, lista, label, tipo, string.Empty, true, ListaValidacaoCamposPadraoParaEmail.ToArray());
                            break;
                        case TipoCampo.Numerico:
                            AdicionarCampo(painel, lista, label, tipo, string.Empty, true, ListaValidacaoCamposPadraoParaTelefone.ToArray());
                            break;
                    }
                }
            }
        }

        protected void CampoBlur(LinearLayout painel, List<EditText> lista, int label)
        {
            // Removes every blank row except the last one in lista, which stays as the slot for
            // new input.
            var emptyFields = lista.Where(v => string.IsNullOrWhiteSpace(v.Text));
            var lastField = lista.Last();

            foreach (EditText field in emptyFields.ToList())
            {
                if (field != lastField)
                {
                    // The field's parent is taken as the row view to remove from the panel.
                    RemoverCampo(painel, lista, label, field, field.Parent as View);
                }
            }
        }

        protected void RemoverCampo(LinearLayout painel, List<EditText> lista, int label, EditText campo, View viewInflater)
        {
            // Rules, view and list entry are removed together, so a removed row is no longer
            // validated.
            DesativarCampo(campo);

            painel.RemoveView(viewInflater);
            lista.Remove(campo);
        }

        public EditText AdicionarCampoCadastro(LinearLayout painel, string label, int? index = null)
        {
            // Inflates a label and edit pair and registers no rules; it is inserted at index when
            // given, otherwise appended.
            var view = LayoutInflater.Inflate(Resource.Layout.CadastroCampoLabel, null) as LinearLayout;

            (view.FindViewById(Resource.Id.campoLabel) as TextView).Text = label;
            var campo = (view.FindViewById(Resource.Id.campoConteudo) as EditText);
            campo.SetSingleLine(true);

            if (index != null)
                painel.AddView(view, index.Value);
            else
                painel.AddView(view);

            return campo;
        }

        protected void MostrarMensagemModal(string titulo, string mensagem)
        {
            TaskExceptions.TentarExecutar(AlertViewFactory.Make().ExibirMensagem(titulo, mensagem, "OK"));
        }

        protected void MostrarMensagemErro(string mensagem, string titulo = null)
        {
            // A blank or missing title falls back to the atencao string resource.
            MostrarMensagemModal(string.IsNullOrWhiteSpace(titulo) ? Resources?.GetString(Resource.String.atencao) : titulo, mensagem);
        }

        protected void RemoverCampoTextoValidacao(EditText campo)
        {
            if (ValidacoesEditText.ContainsKey(campo))
            {
                ValidacoesEditText.Remove(campo);
            }
        }

        protected void AdicionarCampoTextoValidacao(EditText campo, List<IValidacaoCampo> validacoes)
        {
            // Unlike the Campo* methods, this keeps an existing rule list instead of replacing it.
            if (ValidacoesEditText.ContainsKey(campo))
            {
                return;
            }

            ValidacoesEditText.Add(campo, validacoes);
        }

        private class CustomOnItemSelectedListener : Java.Lang.Object, AdapterView.IOnItemSelectedListener
        {
            /// <summary>
            /// Colours the selected item's text black when the spinner is enabled and light gray
            /// when it is disabled, only when the item view is a TextView.
            /// </summary>
            public void OnItemSelected(AdapterView parent, View view, int position, long id)
            {
                if (parent != null && view is TextView)
                {
                    if (parent.Enabled)
                    {
                        (view as TextView).SetTextColor(Android.Graphics.Color.Black);
                    }
                    else
                    {
                        (view as TextView).SetTextColor(Android.Graphics.Color.LightGray);
                    }
                }
            }

            public void OnNothingSelected(AdapterView parent)
            {
            }
        }
    }
}
