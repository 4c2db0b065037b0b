// Stand-in for Android.Views.ViewGroup (Mono.Android): holds its children in order (AddView/RemoveView/GetChildAt),
// searches them depth-first, hands them layout params and attaches/detaches them with itself.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestLayout();
        void RequestDisallowInterceptTouchEvent(bool disallowIntercept);
    }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    public abstract partial class ViewGroup : View, IViewParent, IViewManager
    {
        readonly List<View> _filhos = new List<View>();

        protected ViewGroup(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
        protected ViewGroup(Context context) : base(context) { }
        protected ViewGroup(Context context, IAttributeSet attrs) : base(context, attrs) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected ViewGroup(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes) : base(context, attrs, defStyleAttr, defStyleRes) { }

        public event EventHandler<ChildViewAddedEventArgs> ChildViewAdded;
        public event EventHandler<ChildViewRemovedEventArgs> ChildViewRemoved;
        public event EventHandler<Android.Views.Animations.Animation.AnimationStartEventArgs> AnimationStart;
        public event EventHandler<Android.Views.Animations.Animation.AnimationEndEventArgs> AnimationEnd;
        public event EventHandler<Android.Views.Animations.Animation.AnimationRepeatEventArgs> AnimationRepeat;
        IOnHierarchyChangeListener _hierarquia;
        public void SetOnHierarchyChangeListener(IOnHierarchyChangeListener listener) => _hierarquia = listener;

        public int ChildCount => _filhos.Count;
        public View GetChildAt(int index) => index >= 0 && index < _filhos.Count ? _filhos[index] : null;
        public int IndexOfChild(View child) => _filhos.IndexOf(child);
        public bool DescendantFocusabilityBlocked => DescendantFocusability == DescendantFocusability.BlockDescendants;
        public DescendantFocusability DescendantFocusability { get; set; } = DescendantFocusability.BeforeDescendants;
        public bool ClipChildren { get; set; } = true;
        public bool ClipToPadding { get; set; } = true;
        public Android.Animation.LayoutTransition LayoutTransition { get; set; }

        IViewParent IViewParent.Parent => Parent;
        public virtual void RequestDisallowInterceptTouchEvent(bool disallowIntercept)
            => (Parent as ViewGroup)?.RequestDisallowInterceptTouchEvent(disallowIntercept);

        public void AddView(View child) => AddView(child, -1);
        public void AddView(View child, int index)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            AddView(child, index, lp);
        }
        public void AddView(View child, int width, int height)
        {
            var lp = GenerateDefaultLayoutParams();
            lp.Width = width;
            lp.Height = height;
            AddView(child, -1, lp);
        }
        public virtual void AddView(View child, LayoutParams @params) => AddView(child, -1, @params);
        public virtual void AddView(View child, int index, LayoutParams @params)
        {
            if (child.Parent != null)
                throw new Java.Lang.IllegalStateException("The specified child already has a parent. You must call removeView() on the child's parent first.");
            if (!CheckLayoutParams(@params)) @params = GenerateLayoutParams(@params);
            child.LayoutParameters = @params;
            // An index past the end appends the child here, whereas Android throws
            // IndexOutOfBoundsException and only a negative index appends.
            if (index < 0 || index > _filhos.Count) index = _filhos.Count;
            _filhos.Insert(index, child);
            child.Parent = this;
            OnViewAdded(child);
            _hierarquia?.OnChildViewAdded(this, child);
            ChildViewAdded?.Invoke(this, new ChildViewAddedEventArgs(this, child));
            if (IsAttachedToWindow) child.DespacharAnexado();
            RequestLayout();
        }
        protected virtual void OnViewAdded(View child) { }
        protected virtual void OnViewRemoved(View child) { }
        protected virtual bool AddViewInLayout(View child, int index, LayoutParams @params) { AddView(child, index, @params); return true; }

        public virtual void RemoveView(View view)
        {
            int i = _filhos.IndexOf(view);
            if (i >= 0) RemoveViewAt(i);
        }
        public virtual void RemoveViewAt(int index)
        {
            var filho = _filhos[index];
            _filhos.RemoveAt(index);
            if (filho.IsAttachedToWindow) filho.DespacharDesanexado();
            filho.Parent = null;
            OnViewRemoved(filho);
            _hierarquia?.OnChildViewRemoved(this, filho);
            ChildViewRemoved?.Invoke(this, new ChildViewRemovedEventArgs(this, filho));
            RequestLayout();
        }
        public virtual void RemoveViews(int start, int count)
        {
            for (int i = start + count - 1; i >= start; i--) RemoveViewAt(i);
        }
        public virtual void RemoveAllViews()
        {
            for (int i = _filhos.Count - 1; i >= 0; i--) RemoveViewAt(i);
        }
        public void RemoveAllViewsInLayout() => RemoveAllViews();
        public virtual void RemoveViewInLayout(View view) => RemoveView(view);
        /// <summary>
        /// The params are stored unchecked, unlike Android, which throws IllegalArgumentException
        /// when CheckLayoutParams rejects them.
        /// </summary>
        public virtual void UpdateViewLayout(View view, LayoutParams @params) => view.LayoutParameters = @params;

        internal void TrazerParaFrente(View filho)
        {
            if (_filhos.Remove(filho)) _filhos.Add(filho);
        }

        // Layout params: the nearest nested LayoutParams class of this group's type (LinearLayout.LayoutParams,
        // RelativeLayout.LayoutParams, RecyclerView.LayoutParams...), else MarginLayoutParams.
        protected virtual LayoutParams GenerateDefaultLayoutParams()
            => CriarParametros(new object[] { LayoutParams.WrapContent, LayoutParams.WrapContent }) ?? new MarginLayoutParams(LayoutParams.WrapContent, LayoutParams.WrapContent);
        public virtual LayoutParams GenerateLayoutParams(IAttributeSet attrs)
            => CriarParametros(new object[] { Context, attrs }) ?? CopiarDe(new MarginLayoutParams(Context, attrs));
        protected virtual LayoutParams GenerateLayoutParams(LayoutParams p)
            => CriarParametros(new object[] { p }) ?? CopiarDe(p is MarginLayoutParams ? p : new MarginLayoutParams(p));
        protected virtual bool CheckLayoutParams(LayoutParams p) => p != null && (TipoDosParametros() ?? typeof(LayoutParams)).IsInstanceOfType(p);

        Type TipoDosParametros()
        {
            for (var t = GetType(); t != null && t != typeof(ViewGroup); t = t.BaseType)
            {
                var n = t.GetNestedType("LayoutParams", BindingFlags.Public);
                if (n != null && typeof(LayoutParams).IsAssignableFrom(n) && !n.IsAbstract) return n;
            }
            return null;
        }
        LayoutParams CriarParametros(object[] args)
        {
            var tipo = TipoDosParametros();
            if (tipo == null) return null;
            foreach (var ctor in tipo.GetConstructors())
            {
                var ps = ctor.GetParameters();
                if (ps.Length != args.Length) continue;
                bool serve = true;
                for (int i = 0; i < ps.Length && serve; i++)
                    serve = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
                if (serve) return (LayoutParams)ctor.Invoke(args);
            }
            return null;
        }
        LayoutParams CopiarDe(LayoutParams origem)
        {
            var novo = CriarParametros(new object[] { origem.Width, origem.Height });
            if (novo == null) return origem;
            if (novo is MarginLayoutParams m && origem is MarginLayoutParams om)
                m.SetMargins(om.LeftMargin, om.TopMargin, om.RightMargin, om.BottomMargin);
            return novo;
        }

        // Lookup and dispatch
        protected internal override View FindViewTraversal(int id)
        {
            if (Id == id) return this;
            foreach (var filho in _filhos)
            {
                var v = filho.FindViewTraversal(id);
                if (v != null) return v;
            }
            return null;
        }
        protected internal override View FindViewWithTagTraversal(Java.Lang.Object tag)
        {
            if (tag.Equals(Tag)) return this;
            foreach (var filho in _filhos)
            {
                var v = filho.FindViewWithTagTraversal(tag);
                if (v != null) return v;
            }
            return null;
        }
        public override View FindFocus()
        {
            if (IsFocused) return this;
            foreach (var filho in _filhos)
            {
                var v = filho.FindFocus();
                if (v != null) return v;
            }
            return null;
        }
        public override bool HasFocus => IsFocused || FindFocus() != null;
        public override void ClearFocus()
        {
            base.ClearFocus();
            foreach (var filho in _filhos.ToArray()) filho.ClearFocus();
        }
        public override bool RequestFocus(FocusSearchDirection direction)
        {
            if (Visibility != ViewStates.Visible) return false;
            switch (DescendantFocusability)
            {
                case DescendantFocusability.BlockDescendants: return base.RequestFocus(direction);
                case DescendantFocusability.BeforeDescendants:
                    return base.RequestFocus(direction) || OnRequestFocusInDescendants((int)direction, null);
                default:
                    return OnRequestFocusInDescendants((int)direction, null) || base.RequestFocus(direction);
            }
        }
        protected virtual bool OnRequestFocusInDescendants(int direction, Android.Graphics.Rect previouslyFocusedRect)
        {
            foreach (var filho in _filhos)
                if (filho.Visibility == ViewStates.Visible && filho.RequestFocus((FocusSearchDirection)direction)) return true;
            return false;
        }

        public virtual bool OnInterceptTouchEvent(MotionEvent ev) => false;

        internal override void DespacharAnexado()
        {
            base.DespacharAnexado();
            foreach (var filho in _filhos.ToArray()) filho.DespacharAnexado();
        }
        internal override void DespacharDesanexado()
        {
            foreach (var filho in _filhos.ToArray()) filho.DespacharDesanexado();
            base.DespacharDesanexado();
        }

        // Plain measuring for the console device: children one under the other, inside the padding.
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int largura = MeasureSpec.GetSize(widthMeasureSpec) - PaddingLeft - PaddingRight;
            int maxLargura = 0, altura = 0;
            foreach (var filho in _filhos)
            {
                if (filho.Visibility == ViewStates.Gone) continue;
                MeasureChild(filho, widthMeasureSpec, heightMeasureSpec);
                maxLargura = Math.Max(maxLargura, filho.MeasuredWidth);
                altura += filho.MeasuredHeight;
            }
            SetMeasuredDimension(ResolveSize(Math.Max(maxLargura + PaddingLeft + PaddingRight, MinimumWidth), widthMeasureSpec),
                ResolveSize(Math.Max(altura + PaddingTop + PaddingBottom, MinimumHeight), heightMeasureSpec));
        }
        protected virtual void MeasureChild(View child, int parentWidthMeasureSpec, int parentHeightMeasureSpec)
        {
            var lp = child.LayoutParameters ?? GenerateDefaultLayoutParams();
            child.Measure(GetChildMeasureSpec(parentWidthMeasureSpec, PaddingLeft + PaddingRight, lp.Width),
                GetChildMeasureSpec(parentHeightMeasureSpec, PaddingTop + PaddingBottom, lp.Height));
        }
        public static int GetChildMeasureSpec(int spec, int padding, int childDimension)
        {
            int tamanho = Math.Max(0, MeasureSpec.GetSize(spec) - padding);
            var modo = MeasureSpec.GetMode(spec);
            if (childDimension >= 0) return MeasureSpec.MakeMeasureSpec(childDimension, MeasureSpecMode.Exactly);
            // Under an AtMost parent spec, MatchParent gets Exactly here, while Android hands the
            // child AtMost.
            if (childDimension == LayoutParams.MatchParent)
                return MeasureSpec.MakeMeasureSpec(tamanho, modo == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.Exactly);
            return MeasureSpec.MakeMeasureSpec(tamanho, modo == MeasureSpecMode.Unspecified ? MeasureSpecMode.Unspecified : MeasureSpecMode.AtMost);
        }
        /// <summary>
        /// Android leaves OnLayout abstract on ViewGroup; this stub stacks the children top to
        /// bottom instead.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            int y = PaddingTop;
            foreach (var filho in _filhos)
            {
                if (filho.Visibility == ViewStates.Gone) continue;
                var m = filho.LayoutParameters as MarginLayoutParams;
                y += m?.TopMargin ?? 0;
                int x = PaddingLeft + (m?.LeftMargin ?? 0);
                filho.Layout(x, y, x + filho.MeasuredWidth, y + filho.MeasuredHeight);
                y += filho.MeasuredHeight + (m?.BottomMargin ?? 0);
            }
        }
        protected override void DispatchDraw(Android.Graphics.Canvas canvas)
        {
            foreach (var filho in _filhos)
                if (filho.Visibility == ViewStates.Visible) filho.Draw(canvas);
        }

        public interface IOnHierarchyChangeListener : IJavaObject
        {
            void OnChildViewAdded(View parent, View child);
            void OnChildViewRemoved(View parent, View child);
        }

        public class ChildViewAddedEventArgs : EventArgs
        {
            public ChildViewAddedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        public class ChildViewRemovedEventArgs : EventArgs
        {
            public ChildViewRemovedEventArgs(View parent, View child) { Parent = parent; Child = child; }
            public View Parent { get; }
            public View Child { get; }
        }

        public class LayoutParams : Java.Lang.Object
        {
            public const int MatchParent = -1;
            [Obsolete] public const int FillParent = -1;
            public const int WrapContent = -2;

            public LayoutParams(int width, int height) { Width = width; Height = height; }
            public LayoutParams(LayoutParams source) : this(source.Width, source.Height) { }
            public LayoutParams(Context c, IAttributeSet attrs)
            {
                Width = Tamanho(c, attrs, "layout_width");
                Height = Tamanho(c, attrs, "layout_height");
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int Width { get; set; }
            public int Height { get; set; }

            internal static int Tamanho(Context c, IAttributeSet attrs, string nome)
            {
                var v = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, nome);
                // A missing layout_width or layout_height becomes WrapContent here, whereas
                // Android throws when either attribute is missing.
                if (string.IsNullOrEmpty(v)) return WrapContent;
                if (v == "match_parent" || v == "fill_parent") return MatchParent;
                if (v == "wrap_content") return WrapContent;
                return (int)Math.Round(AtributosXml.Dimensao(c, v));
            }
        }

        public class MarginLayoutParams : LayoutParams
        {
            public MarginLayoutParams(int width, int height) : base(width, height) { }
            public MarginLayoutParams(LayoutParams source) : base(source)
            {
                if (source is MarginLayoutParams m) SetMargins(m.LeftMargin, m.TopMargin, m.RightMargin, m.BottomMargin);
            }
            public MarginLayoutParams(MarginLayoutParams source) : this((LayoutParams)source) { }
            public MarginLayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                int todas = Margem(c, attrs, "layout_margin", 0);
                int horizontal = Margem(c, attrs, "layout_marginHorizontal", todas);
                int vertical = Margem(c, attrs, "layout_marginVertical", todas);
                LeftMargin = Margem(c, attrs, "layout_marginLeft", Margem(c, attrs, "layout_marginStart", horizontal));
                RightMargin = Margem(c, attrs, "layout_marginRight", Margem(c, attrs, "layout_marginEnd", horizontal));
                TopMargin = Margem(c, attrs, "layout_marginTop", vertical);
                BottomMargin = Margem(c, attrs, "layout_marginBottom", vertical);
            }
            protected MarginLayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int LeftMargin { get; set; }
            public int TopMargin { get; set; }
            public int RightMargin { get; set; }
            public int BottomMargin { get; set; }
            public int MarginStart { get => LeftMargin; set => LeftMargin = value; }
            public int MarginEnd { get => RightMargin; set => RightMargin = value; }
            public virtual void SetMargins(int left, int top, int right, int bottom)
            {
                LeftMargin = left; TopMargin = top; RightMargin = right; BottomMargin = bottom;
            }

            static int Margem(Context c, IAttributeSet attrs, string nome, int padrao)
            {
                var v = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, nome);
                return string.IsNullOrEmpty(v) ? padrao : (int)Math.Round(AtributosXml.Dimensao(c, v));
            }
        }
    }

    public enum DescendantFocusability { BeforeDescendants = 0x20000, AfterDescendants = 0x40000, BlockDescendants = 0x60000 }
}
