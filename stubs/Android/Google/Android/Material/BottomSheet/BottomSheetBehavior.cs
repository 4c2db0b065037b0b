// Stand-in for Google.Android.Material.BottomSheet.BottomSheetBehavior (material): the CoordinatorLayout behavior of a
// bottom sheet; keeps its state (collapsed, expanded, hidden...) and peek height and tells its callbacks each change.
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using AndroidX.CoordinatorLayout.Widget;
using Java.Lang;

namespace Google.Android.Material.BottomSheet
{
    public class BottomSheetBehavior : CoordinatorLayout.Behavior
    {
        public const int StateDragging = 1;
        public const int StateSettling = 2;
        public const int StateExpanded = 3;
        public const int StateCollapsed = 4;
        public const int StateHidden = 5;
        public const int StateHalfExpanded = 6;
        public const int PeekHeightAuto = -1;

        readonly List<BottomSheetCallback> _callbacks = new List<BottomSheetCallback>();
        int _estado = StateCollapsed;
        View _folha;

        protected BottomSheetBehavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        public BottomSheetBehavior() { }
        public BottomSheetBehavior(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            if (attrs == null) return;
            var altura = attrs.GetAttributeValue(LayoutInflater.NamespaceApp, "behavior_peekHeight");
            if (!string.IsNullOrEmpty(altura))
                PeekHeight = altura == "auto" ? PeekHeightAuto : (int)global::System.Math.Round(AtributosXml.Dimensao(context, altura));
            Hideable = attrs.GetAttributeBooleanValue(LayoutInflater.NamespaceApp, "behavior_hideable", false);
            SkipCollapsed = attrs.GetAttributeBooleanValue(LayoutInflater.NamespaceApp, "behavior_skipCollapsed", false);
            Draggable = attrs.GetAttributeBooleanValue(LayoutInflater.NamespaceApp, "behavior_draggable", true);
        }

        public static BottomSheetBehavior From(View view)
        {
            if (!(view?.LayoutParameters is CoordinatorLayout.LayoutParams lp))
                throw new IllegalArgumentException("The view is not a child of CoordinatorLayout");
            if (!(lp.Behavior is BottomSheetBehavior comportamento))
                throw new IllegalArgumentException("The view is not associated with BottomSheetBehavior");
            // The sheet is bound only here, so callbacks fire only after From has been called; the
            // material library binds the view when the sheet is laid out.
            comportamento._folha = view;
            return comportamento;
        }

        public int PeekHeight { get; set; } = PeekHeightAuto;
        /// <summary>
        /// The animate argument is ignored; the material library can animate the change in peek
        /// height.
        /// </summary>
        public void SetPeekHeight(int peekHeight, bool animate) => PeekHeight = peekHeight;
        public bool Hideable { get; set; }
        public bool SkipCollapsed { get; set; }
        public bool Draggable { get; set; } = true;
        public bool FitToContents { get; set; } = true;
        public float HalfExpandedRatio { get; set; } = 0.5f;
        public int ExpandedOffset { get; set; }

        public int State
        {
            get => _estado;
            set
            {
                if (value == StateDragging || value == StateSettling)
                    throw new IllegalArgumentException("STATE_" + (value == StateDragging ? "DRAGGING" : "SETTLING") + " should not be set externally.");
                if (value == StateHidden && !Hideable) return;
                if (value == StateCollapsed && SkipCollapsed && Hideable) value = StateHidden;
                if (value == _estado) return;
                _estado = value;
                if (_folha == null) return;
                // Callbacks get one OnSlide with a fixed offset and then the final state, with no
                // STATE_SETTLING step and no intermediate slide values as in the material library.
                float deslocamento = value == StateExpanded ? 1f : value == StateHalfExpanded ? HalfExpandedRatio : value == StateHidden ? -1f : 0f;
                foreach (var c in _callbacks.ToArray())
                {
                    c.OnSlide(_folha, deslocamento);
                    c.OnStateChanged(_folha, value);
                }
            }
        }

        [Obsolete("use AddBottomSheetCallback")]
        public void SetBottomSheetCallback(BottomSheetCallback callback)
        {
            _callbacks.Clear();
            if (callback != null) _callbacks.Add(callback);
        }

        public void AddBottomSheetCallback(BottomSheetCallback callback)
        {
            if (callback != null && !_callbacks.Contains(callback)) _callbacks.Add(callback);
        }

        public void RemoveBottomSheetCallback(BottomSheetCallback callback) => _callbacks.Remove(callback);

        public abstract class BottomSheetCallback : Java.Lang.Object
        {
            protected BottomSheetCallback() { }
            protected BottomSheetCallback(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public abstract void OnSlide(View bottomSheet, float newState);
            public abstract void OnStateChanged(View bottomSheet, int newState);
        }
    }
}
