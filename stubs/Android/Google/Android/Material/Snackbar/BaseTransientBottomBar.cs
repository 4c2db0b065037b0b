// Stand-in for Google.Android.Material.Snackbar.BaseTransientBottomBar (material): the durations and the shown state
// of a bar at the bottom of the screen; Show() puts its line on the device's screen.
using System;
using System.Collections.Generic;
using Android.Runtime;
using Android.Views;

namespace Google.Android.Material.Snackbar
{
    public abstract class BaseTransientBottomBar : Java.Lang.Object
    {
        public const int LengthIndefinite = -2;
        public const int LengthShort = -1;
        public const int LengthLong = 0;
        public const int AnimationModeFade = 1;
        public const int AnimationModeSlide = 0;

        internal readonly List<BaseCallback> Callbacks = new List<BaseCallback>();

        protected BaseTransientBottomBar() { }
        protected BaseTransientBottomBar(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int Duration { get; set; }
        public int AnimationMode { get; set; }
        public View AnchorView { get; set; }
        public bool IsShown { get; private set; }
        public bool IsShownOrQueued => IsShown;

        public abstract View View { get; }
        internal abstract string Linha { get; }

        /// <summary>
        /// Shows at once with no queue and no timer, so a bar stays up until dismissed; the library
        /// queues bars and closes them after Duration with DismissEventTimeout.
        /// </summary>
        public virtual void Show()
        {
            if (IsShown) return;
            IsShown = true;
            global::Android.Host.Dispositivo.Mostrar(Linha);
            foreach (var c in Callbacks.ToArray()) c.OnShown(this);
        }

        public virtual void Dismiss() => Fechar(BaseCallback.DismissEventManual);

        internal void Fechar(int evento)
        {
            if (!IsShown) return;
            IsShown = false;
            foreach (var c in Callbacks.ToArray()) c.OnDismissed(this, evento);
        }

        public abstract class BaseCallback : Java.Lang.Object
        {
            public const int DismissEventSwipe = 0;
            public const int DismissEventAction = 1;
            public const int DismissEventTimeout = 2;
            public const int DismissEventManual = 3;
            public const int DismissEventConsecutive = 4;

            public virtual void OnShown(Java.Lang.Object transientBottomBar) { }
            public virtual void OnDismissed(Java.Lang.Object transientBottomBar, int @event) { }
        }
    }
}
