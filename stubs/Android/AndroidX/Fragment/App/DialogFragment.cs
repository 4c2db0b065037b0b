// Stand-in for AndroidX.Fragment.App.DialogFragment (androidx.fragment): a fragment shown in its own Dialog (from
// OnCreateDialog, holding the fragment's view), shown while the fragment is started; dismissing or cancelling the dialog
// removes the fragment.
using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace AndroidX.Fragment.App
{
    public class DialogFragment : Fragment, IDialogInterfaceOnCancelListener, IDialogInterfaceOnDismissListener
    {
        public const int StyleNormal = 0;
        public const int StyleNoTitle = 1;
        public const int StyleNoFrame = 2;
        public const int StyleNoInput = 3;

        bool cancelavel = true;
        bool dispensado;
        bool mostrado;
        int idDaPilha = -1;

        public DialogFragment() { }
        protected DialogFragment(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Dialog Dialog { get; private set; }
        public bool ShowsDialog { get; set; } = true;
        public int Theme { get; private set; }
        public int Style { get; private set; }

        public bool Cancelable
        {
            get => cancelavel;
            set
            {
                cancelavel = value;
                Dialog?.SetCancelable(value);
            }
        }

        public Dialog RequireDialog() => Dialog ?? throw new Java.Lang.IllegalStateException("DialogFragment " + this + " does not have a Dialog.");

        public void SetStyle(int style, int theme)
        {
            Style = style;
            Theme = theme;
        }

        public virtual void Show(FragmentManager manager, string tag)
        {
            dispensado = false;
            mostrado = true;
            manager.BeginTransaction().Add(this, tag).Commit();
        }

        public virtual int Show(FragmentTransaction transaction, string tag)
        {
            dispensado = false;
            mostrado = true;
            transaction.Add(this, tag);
            idDaPilha = transaction.Commit();
            return idDaPilha;
        }

        public virtual void ShowNow(FragmentManager manager, string tag)
        {
            dispensado = false;
            mostrado = true;
            manager.BeginTransaction().Add(this, tag).CommitNow();
        }

        /// <summary>
        /// All three dismiss the same way here and allow state loss. The real Dismiss throws once
        /// state is saved, and DismissNow acts at once.
        /// </summary>
        public virtual void Dismiss() => Dispensar();
        public virtual void DismissAllowingStateLoss() => Dispensar();
        public virtual void DismissNow() => Dispensar();

        void Dispensar()
        {
            if (dispensado) return;
            dispensado = true;
            mostrado = false;
            if (Dialog != null)
            {
                Dialog.SetOnDismissListener(null);
                Dialog.Dismiss();
            }
            var gerenciador = Gerenciador;
            if (gerenciador == null) return;
            if (idDaPilha >= 0)
            {
                gerenciador.PopBackStack();
                idDaPilha = -1;
            }
            else gerenciador.BeginTransaction().Remove(this).CommitAllowingStateLoss();
        }

        public virtual Dialog OnCreateDialog(Bundle savedInstanceState) => new Dialog(RequireContext(), Theme);

        public virtual void OnCancel(IDialogInterface dialog) { }

        public virtual void OnDismiss(IDialogInterface dialog)
        {
            if (!dispensado) Dispensar();
        }

        // The dialog is made before OnCreateView (as onGetLayoutInflater does) and gets the fragment's view.
        internal override LayoutInflater AoObterLayoutInflater(Bundle savedInstanceState)
        {
            if (!ShowsDialog) return base.AoObterLayoutInflater(savedInstanceState);
            Dialog = OnCreateDialog(savedInstanceState);
            // Only the title is removed for these styles. The real class also drops the frame for
            // StyleNoFrame and makes the window unfocusable for StyleNoInput.
            if (Style == StyleNoTitle || Style == StyleNoFrame || Style == StyleNoInput)
                Dialog.RequestWindowFeature((int)WindowFeatures.NoTitle);
            return LayoutInflater.From(Dialog.Context ?? RequireContext());
        }

        internal override void AposCriarVista()
        {
            if (Dialog == null) return;
            if (View != null)
            {
                if (View.Parent is ViewGroup pai) pai.RemoveView(View);
                Dialog.SetContentView(View);
            }
            Dialog.SetCancelable(cancelavel);
            Dialog.SetOnCancelListener(this);
            Dialog.SetOnDismissListener(this);
        }

        internal override void AoIniciar()
        {
            if (Dialog != null && !dispensado) Dialog.Show();
        }

        internal override void AoParar() => Dialog?.Hide();

        internal override void AoDestruirVista()
        {
            if (Dialog == null) return;
            var dialogo = Dialog;
            dispensado = true;
            dialogo.SetOnDismissListener(null);
            if (dialogo.IsShowing) dialogo.Dismiss();
            Dialog = null;
        }
    }
}
