// Stand-in for Android.Widget.RadioGroup (Mono.Android): keeps one of its RadioButtons checked, unchecks the others
// and raises CheckedChange with the checked id.
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace Android.Widget
{
    public class RadioGroup : LinearLayout
    {
        int _marcadoId = NoId;
        bool _protegido;
        IOnCheckedChangeListener _ouvinte;

        protected RadioGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public RadioGroup(Context context) : base(context) { Orientation = Orientation.Vertical; }
        /// <summary>
        /// The attrs' checkedButton is not read here, unlike Android, which checks that button from
        /// the start.
        /// </summary>
        public RadioGroup(Context context, IAttributeSet attrs) : base(context, attrs) { Orientation = Orientation.Vertical; }

        public event EventHandler<CheckedChangeEventArgs> CheckedChange;

        public int CheckedRadioButtonId => _marcadoId;

        public void SetOnCheckedChangeListener(IOnCheckedChangeListener listener) => _ouvinte = listener;

        public void Check(int id)
        {
            if (id != NoId && id == _marcadoId) return;
            if (_marcadoId != NoId) MarcarView(_marcadoId, false);
            if (id != NoId) MarcarView(id, true);
            DefinirMarcado(id);
        }

        public void ClearCheck() => Check(NoId);

        void MarcarView(int id, bool marcado)
        {
            if (FindViewById(id) is RadioButton b)
            {
                _protegido = true;
                try { b.Checked = marcado; }
                finally { _protegido = false; }
            }
        }

        void DefinirMarcado(int id)
        {
            _marcadoId = id;
            _ouvinte?.OnCheckedChanged(this, id);
            CheckedChange?.Invoke(this, new CheckedChangeEventArgs(this, id));
        }

        // A child RadioButton was checked (or unchecked) by a tap or by code.
        internal void FilhoMudou(RadioButton filho)
        {
            if (_protegido || !filho.Checked) return;
            if (_marcadoId != NoId && _marcadoId != filho.Id) MarcarView(_marcadoId, false);
            DefinirMarcado(filho.Id);
        }

        protected override void OnViewAdded(View child)
        {
            base.OnViewAdded(child);
            if (child is RadioButton b)
            {
                if (b.Id == NoId) b.Id = GenerateViewId();
                if (b.Checked) FilhoMudou(b);
            }
        }

        public interface IOnCheckedChangeListener : IJavaObject
        {
            void OnCheckedChanged(RadioGroup group, int checkedId);
        }

        public class CheckedChangeEventArgs : EventArgs
        {
            public CheckedChangeEventArgs(RadioGroup group, int checkedId) { Group = group; CheckedId = checkedId; }
            public RadioGroup Group { get; }
            public int CheckedId { get; }
        }
    }
}
