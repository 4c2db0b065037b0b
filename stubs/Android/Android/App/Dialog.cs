// Stand-in for Android.App.Dialog (Mono.Android): a window over the activity. Show makes it the device's current
// dialog (OnCreate the first time, OnStart, the show listener); Cancel/Dismiss close it and tell the listeners.
using System;
using Android.Content;
using Android.Host;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace Android.App
{
    public class Dialog : Java.Lang.Object, IDialogInterface, Dispositivo.ICancelavel
    {
        readonly Context contexto;
        Window janela;
        bool criado;
        bool cancelado;
        IDialogInterfaceOnCancelListener aoCancelar;
        IDialogInterfaceOnDismissListener aoDispensar;
        IDialogInterfaceOnShowListener aoMostrar;

        public Dialog(Context context) : this(context, 0) { }

        public Dialog(Context context, int themeResId)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            // A themeResId of 0 keeps the given context unchanged here. Android instead wraps the
            // context in the theme named by its dialogTheme attribute.
            contexto = themeResId != 0 ? new ContextThemeWrapper(context, themeResId) : context;
            OwnerActivity = context as Activity;
        }

        protected Dialog(Context context, bool cancelable, IDialogInterfaceOnCancelListener cancelListener) : this(context)
        {
            Cancelavel = cancelable;
            aoCancelar = cancelListener;
        }

        protected Dialog(Context context, bool cancelable, EventHandler cancelHandler) : this(context)
        {
            Cancelavel = cancelable;
            if (cancelHandler != null) CancelEvent += cancelHandler;
        }

        protected Dialog(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context => contexto;
        public Activity OwnerActivity { get; set; }
        public bool IsShowing { get; private set; }
        public virtual Window Window => janela ??= new Window(contexto ?? Dispositivo.AtividadeAtual);
        public LayoutInflater LayoutInflater => Window.LayoutInflater;
        public View CurrentFocus => Window.CurrentFocus;

        /// <summary>Whether the back key cancels it (SetCancelable).</summary>
        public bool Cancelavel { get; private set; } = true;
        public bool CanceladoAoTocarFora { get; private set; } = true;
        public string Titulo { get; private set; }

        public event EventHandler CancelEvent;
        public event EventHandler DismissEvent;
        public event EventHandler ShowEvent;

        protected virtual void OnCreate(Bundle savedInstanceState) { }
        protected virtual void OnStart() { }
        protected virtual void OnStop() { }
        public virtual void OnBackPressed()
        {
            if (Cancelavel) Cancel();
        }
        public virtual void OnAttachedToWindow() { }
        public virtual void OnDetachedFromWindow() { }

        public void Create()
        {
            if (criado) return;
            criado = true;
            OnCreate(null);
        }

        public virtual void Show()
        {
            if (IsShowing)
            {
                Window.DecorView.Visibility = ViewStates.Visible;
                return;
            }
            Create();
            OnStart();
            IsShowing = true;
            cancelado = false;
            Window.Anexar(true);
            Dispositivo.MostrarDialogo(this, contexto);
            Dispositivo.Post(() =>
            {
                aoMostrar?.OnShow(this);
                ShowEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Hide()
        {
            if (janela != null) Window.DecorView.Visibility = ViewStates.Gone;
        }

        public virtual void Dismiss()
        {
            if (!IsShowing) return;
            IsShowing = false;
            Window.Anexar(false);
            Dispositivo.FecharDialogo(this);
            OnStop();
            Dispositivo.Post(() =>
            {
                aoDispensar?.OnDismiss(this);
                DismissEvent?.Invoke(this, EventArgs.Empty);
            });
        }

        public virtual void Cancel()
        {
            if (!cancelado)
            {
                cancelado = true;
                Dispositivo.Post(() =>
                {
                    aoCancelar?.OnCancel(this);
                    CancelEvent?.Invoke(this, EventArgs.Empty);
                });
            }
            Dismiss();
        }

        public void SetCancelable(bool flag) => Cancelavel = flag;

        public void SetCanceledOnTouchOutside(bool cancel)
        {
            if (cancel) Cancelavel = true;
            CanceladoAoTocarFora = cancel;
        }

        public void SetOnCancelListener(IDialogInterfaceOnCancelListener listener) => aoCancelar = listener;
        public void SetOnDismissListener(IDialogInterfaceOnDismissListener listener) => aoDispensar = listener;
        public void SetOnShowListener(IDialogInterfaceOnShowListener listener) => aoMostrar = listener;

        public virtual void SetTitle(int titleId) => SetTitle(contexto.GetString(titleId));
        public virtual void SetTitle(string title) => Titulo = title;
        public virtual void SetTitle(Java.Lang.ICharSequence title) => SetTitle(title?.ToString());

        public bool RequestWindowFeature(int featureId) => Window.RequestFeature((WindowFeatures)featureId);

        public virtual void SetContentView(int layoutResID) => Window.SetContentView(layoutResID);
        public virtual void SetContentView(View view) => Window.SetContentView(view);
        public virtual void SetContentView(View view, ViewGroup.LayoutParams @params) => Window.SetContentView(view, @params);
        public virtual void AddContentView(View view, ViewGroup.LayoutParams @params) => Window.AddContentView(view, @params);
        public View FindViewById(int id) => Window.FindViewById(id);
        public T FindViewById<T>(int id) where T : View => Window.FindViewById<T>(id);

        /// <summary>
        /// The title is appended here. Android's Dialog keeps the default Java Object text of the
        /// class name and hash code.
        /// </summary>
        public override string ToString() => GetType().Name + (Titulo != null ? " \"" + Titulo + "\"" : "");
    }
}
