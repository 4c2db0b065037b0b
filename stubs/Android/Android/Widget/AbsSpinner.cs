// Stand-in for Android.Widget.AbsSpinner (Mono.Android): the base of Spinner; selects the first item when an
// adapter with items is set and tells the ItemSelected listeners.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public abstract class AbsSpinner : AdapterView<ISpinnerAdapter>
    {
        protected AbsSpinner(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected AbsSpinner(Context context) : base(context) { }
        protected AbsSpinner(Context context, IAttributeSet attrs) : base(context, attrs) { LerEntradas(context, attrs); }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { LerEntradas(context, attrs); }
        protected AbsSpinner(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { LerEntradas(context, attrs); }

        // android:entries="@array/x": the items of the array in an adapter of simple_spinner_item, as AbsSpinner's constructor does.
        void LerEntradas(Context context, IAttributeSet attrs)
        {
            var entradas = attrs?.GetAttributeResourceValue(Android.Views.LayoutInflater.NamespaceAndroid, "entries", 0) ?? 0;
            if (entradas == 0) return;
            var adaptador = new ArrayAdapter<string>(context, Android.Resource.Layout.SimpleSpinnerItem, context.Resources.GetStringArray(entradas));
            adaptador.SetDropDownViewResource(Android.Resource.Layout.SimpleSpinnerDropDownItem);
            Adapter = adaptador;
        }

        public override ISpinnerAdapter Adapter
        {
            get => base.Adapter;
            set
            {
                ReiniciarNotificacao();
                base.Adapter = value;
            }
        }

        internal override void AjustarSelecao(int n)
        {
            if (n == 0) { if (SelectedItemPosition != InvalidPosition) DefinirSelecao(InvalidPosition); }
            else if (SelectedItemPosition < 0) DefinirSelecao(0);
            else if (SelectedItemPosition >= n) DefinirSelecao(n - 1);
        }

        public override void SetSelection(int position)
        {
            if (position >= 0 && position < Count) DefinirSelecao(position);
        }

        public virtual void SetSelection(int position, bool animate) => SetSelection(position);
    }
}
