/*
 * A dialog that cannot be cancelled, built either from a caller's view or from the CustomDialog
 * layout in one of three forms: yes/no buttons, an OK button or a progress bar. The typed
 * constructor builds everything at once through IniciarDialog, which fills the title and messages
 * and then sets up the parts for the chosen type. Button clicks raise BotaoClicado and then
 * dismiss. _progressBarView is set only in IniciarProgresso, so the progress members need a
 * Progresso dialog. Show skips, or logs a failure, when the owning activity is not active.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using App.Droid.Utils.UI;
using App.Droid;
using Core.Infraestrutura.Utils;
using Xamarin.Essentials;

namespace App.Droid.Utils {

    class CustomDialog : Dialog {
        Context _context;
        TipoDialog _tipo;
        string _titulo;
        string _mensagem;
        string _mensagemExtra;
        string _textoCustomBotaoSim;
        string _textoCustomBotaoNao;

        View _inflated;
        LinearLayout _painelTitulo;
        TextView _tituloView;
        TextView _mensagemView;
        ProgressBar _progressBarView;
        TextView _mensagemExtraView;
        ImageView _imagemMensagemExtraView;

        public event BotaoClicadoHandler BotaoClicado;

        public bool BarraDeProgressoIndeterminada {
            get => _progressBarView.Indeterminate;
            set => _progressBarView.Indeterminate = value;
        }

        /// <summary>
        /// Reads true for both Invisible and Gone; the setter uses Invisible, which keeps the bar's
        /// space in the layout.
        /// </summary>
        public bool BarraDeProgressoInvisivel {
            get => _progressBarView.Visibility != ViewStates.Visible;
            set => _progressBarView.Visibility = (value) ? ViewStates.Invisible : ViewStates.Visible;
        }

        /// <summary>
        /// This constructor skips IniciarDialog, so the layout fields stay null and only showing
        /// and dismissing apply.
        /// </summary>
        public CustomDialog(Context context, View view) : base(context) {
            _context = context;
            SetCancelable(false);
            SetCanceledOnTouchOutside(false);
            SetContentView(view);
        }

        public CustomDialog(Context context, TipoDialog tipo, string titulo, string mensagem, string mensagemExtra = null, 
            string textoCustomBotaoSim = null, string textoCustomBotaoNao = null ) : base(context) {
            this._context = context;
            this._tipo = tipo;
            this._titulo = titulo;
            this._mensagem = mensagem;
            this._mensagemExtra = mensagemExtra;
            this._textoCustomBotaoSim = textoCustomBotaoSim;
            this._textoCustomBotaoNao = textoCustomBotaoNao;
            IniciarDialog();
        }

        void IniciarDialog() {
            // Android requires window features to be requested before SetContentView, which is why
            // this comes first.
            RequestWindowFeature(((int)WindowFeatures.NoTitle));
            Window.DecorView.SetBackgroundColor(Android.Graphics.Color.White);
            Window.SetTitleColor(Android.Graphics.Color.Black);
            _inflated = LayoutInflater.Inflate(Resource.Layout.CustomDialog, null);
            _tituloView = (TextView)_inflated.FindViewById(Resource.Id.tvDialogTitulo);
            _painelTitulo = _inflated.FindViewById<LinearLayout>(Resource.Id.layoutProgressDialogTitulo);
            // Only a null title hides the view; an empty string shows an empty title.
            if(_titulo != null) {
                _tituloView.Text = _titulo;
            } else {
                _tituloView.Visibility = ViewStates.Gone;
            }
            _mensagemView = (TextView)_inflated.FindViewById(Resource.Id.tvDialogMensagem);
            _mensagemView.Text = _mensagem;

            // The extra message and its icon appear only for non-empty text; otherwise both fields
            // stay null.
            if (!string.IsNullOrEmpty(_mensagemExtra)) {
                _mensagemExtraView = _inflated.FindViewById<TextView>(Resource.Id.tvDialogMensagemExtra);
                _mensagemExtraView.Visibility = ViewStates.Visible;
                _mensagemExtraView.Text = _mensagemExtra;
                _imagemMensagemExtraView = _inflated.FindViewById<ImageView>(Resource.Id.ivIconeClin);
                _imagemMensagemExtraView.Visibility = ViewStates.Visible;
            }

            // A TipoDialog value other than these three gets no buttons and no progress bar.
            switch (_tipo) {
                case TipoDialog.SimNao:
                    IniciarBotoesSimNao();
                    break;
                case TipoDialog.Ok:
                    IniciarBotaoOk();
                    break;
                case TipoDialog.Progresso:
                    IniciarProgresso();
                    break;
            }
            SetCancelable(false);
            SetCanceledOnTouchOutside(false);
            SetContentView(_inflated);
        }

        /// <summary>
        /// Each handler raises BotaoClicado before Dismiss, so the listener runs while the dialog
        /// is still shown.
        /// </summary>
        void IniciarBotoesSimNao() {
            var layoutBotoes = _inflated.FindViewById<LinearLayout>(Resource.Id.layoutDialogBotoes);
            layoutBotoes.Visibility = ViewStates.Visible;
            var btnNao = _inflated.FindViewById<Button>(Resource.Id.btnDialogNao);
            btnNao.Text = ObterTextoBotaoNao();
            btnNao.Click += (sender, e) => {
                if (BotaoClicado != null)
                    BotaoClicado(TipoBotao.Nao);
                Dismiss();
            };
            var btnSim = _inflated.FindViewById<Button>(Resource.Id.btnDialogSim);
            btnSim.Text = ObterTextoBotaoSim();
            // Exceptions from Dismiss are ignored here.
            btnSim.Click += delegate {
                if (BotaoClicado != null)
                    BotaoClicado(TipoBotao.Sim);
                try {
                    Dismiss();
                } catch (Exception ex) {
                }
            };
        }

        /// <summary>
        /// Only null falls back to the resource text; an empty custom text is still used.
        /// </summary>
        string ObterTextoBotaoNao() {
            if (_textoCustomBotaoNao != null) {
                return _textoCustomBotaoNao;
            }
            return _context.Resources.GetString(Resource.String.nao);
        }

        string ObterTextoBotaoSim() {
            if (_textoCustomBotaoSim != null) {
                return _textoCustomBotaoSim;
            }
            return _context.Resources.GetString(Resource.String.sim);
        }

        void IniciarBotaoOk() {
            var layoutBotao = _inflated.FindViewById<LinearLayout>(Resource.Id.layoutDialogBotao);
            layoutBotao.Visibility = ViewStates.Visible;
            var btnOk = _inflated.FindViewById<Button>(Resource.Id.btnDialogOk);
            btnOk.SetText(Resource.String.ok);
            btnOk.Click += delegate {
                if (BotaoClicado != null)
                    BotaoClicado.Invoke(TipoBotao.Ok);
                try {
                    Dismiss();
                }catch(Exception ex) {

                }                
            };
        }

        void IniciarProgresso() {
            // Progress dialogs hide the title panel and start indeterminate until a caller changes
            // that.
            _painelTitulo.Visibility = ViewStates.Gone;
            var painelProgresso = _inflated.FindViewById<LinearLayout>(Resource.Id.layoutProgressDialogProgresso);
            painelProgresso.Visibility = ViewStates.Visible;

            _progressBarView = _inflated.FindViewById<ProgressBar>(Resource.Id.pbProgressoDialog);
            _progressBarView.ProgressDrawable = AndroidX.Core.Content.ContextCompat.GetDrawable(_context, Resource.Drawable.progressbar_segundopedido);
            _progressBarView.Indeterminate = true;
        }

        public void AlterarMensagem(string novaMensagem) {
            _mensagemView.Text = novaMensagem;
        }

        public void SetProgressBar(double porcentagem) {
            // The fraction is dropped, and the value is measured against Max.
            _progressBarView.Progress = ((int)porcentagem);
        }

        public void SetProgressoMaximo(int progressoMaximo) {
            // Max is written only when it changes.
            if (_progressBarView.Max != progressoMaximo)
                _progressBarView.Max = progressoMaximo;
        }

        /// <summary>
        /// If the context is not an Activity, or the activity is finishing or destroyed, nothing is
        /// shown. A failure inside base.Show is logged, with the exception message formatted
        /// against the activity type name.
        /// </summary>
        public override void Show() {
            if (this._context is Activity activity) {
                if (activity.TelaNaoEstaAtiva()) {
                    return;
                }
                try {
                    base.Show();
                } catch(System.Exception ex) {
                    DevLogGateway.LogarErro(new Core.Infraestrutura.Exceptions.FalhaInesperadaException(
                        string.Format(ex.Message, activity?.GetType()?.Name)
                    ));                    
                }
            }
        }
    }
}
