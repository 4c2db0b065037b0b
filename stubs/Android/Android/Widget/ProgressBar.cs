// Stand-in for Android.Widget.ProgressBar (Mono.Android): keeps its progress within min..max and whether it is
// indeterminate.
using System;
using Android.Content;
using Android.Content.Res;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Util;

namespace Android.Widget
{
    public class ProgressBar : Android.Views.View
    {
        int _max = 100, _min, _progresso, _secundario;

        protected ProgressBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public ProgressBar(Context context) : base(context) { }
        public ProgressBar(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        public ProgressBar(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public virtual bool Indeterminate { get; set; }

        public virtual int Max
        {
            get => _max;
            set
            {
                _max = Math.Max(value, _min);
                if (_progresso > _max) Progress = _max;
            }
        }

        public virtual int Min
        {
            get => _min;
            set
            {
                _min = Math.Min(value, _max);
                if (_progresso < _min) Progress = _min;
            }
        }

        public virtual int Progress
        {
            get => Indeterminate ? 0 : _progresso;
            set => SetProgress(value, false);
        }

        /// <summary>
        /// animate is ignored here; Android animates the bar when it is true.
        /// </summary>
        public virtual void SetProgress(int progress, bool animate)
        {
            if (Indeterminate) return;
            progress = Math.Max(_min, Math.Min(_max, progress));
            if (progress == _progresso) return;
            _progresso = progress;
            OnProgressRefresh(progress, false);
        }

        internal virtual void OnProgressRefresh(int progress, bool fromUser) { }

        public virtual int SecondaryProgress
        {
            get => Indeterminate ? 0 : _secundario;
            // This setter still stores the value while Indeterminate is set, unlike Android, which
            // then ignores the call.
            set => _secundario = Math.Max(_min, Math.Min(_max, value));
        }

        public void IncrementProgressBy(int diff) => Progress = _progresso + diff;
        public void IncrementSecondaryProgressBy(int diff) => SecondaryProgress = _secundario + diff;

        public Drawable ProgressDrawable { get; set; }
        public Drawable IndeterminateDrawable { get; set; }
        public ColorStateList ProgressTintList { get; set; }
        public ColorStateList ProgressBackgroundTintList { get; set; }
        public ColorStateList IndeterminateTintList { get; set; }
    }
}
