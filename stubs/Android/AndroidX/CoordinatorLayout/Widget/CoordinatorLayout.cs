// Stand-in for AndroidX.CoordinatorLayout.Widget.CoordinatorLayout (androidx.coordinatorlayout): a group whose children's
// LayoutParams carry a gravity, an anchor and a Behavior (app:layout_behavior, created from its class name).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.CoordinatorLayout.Widget
{
    public class CoordinatorLayout : ViewGroup
    {
        public CoordinatorLayout(Context context) : base(context) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs) : base(context, attrs) { }
        public CoordinatorLayout(Context context, IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }
        protected CoordinatorLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>
        /// Only the attach and detach callbacks exist here, unlike the real Behavior, which also
        /// has layout, dependency, scroll and touch callbacks.
        /// </summary>
        public abstract class Behavior : Java.Lang.Object
        {
            protected Behavior() { }
            protected Behavior(Context context, IAttributeSet attrs) { }
            protected Behavior(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public virtual void OnAttachedToLayoutParams(LayoutParams @params) { }
            public virtual void OnDetachedFromLayoutParams() { }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            Behavior comportamento;

            public LayoutParams(int width, int height) : base(width, height) { }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                if (source is LayoutParams c) { Gravity = c.Gravity; AnchorId = c.AnchorId; Behavior = c.Behavior; }
            }
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                var gravidade = attrs?.GetAttributeValue(LayoutInflater.NamespaceAndroid, "layout_gravity");
                if (!string.IsNullOrEmpty(gravidade)) Gravity = (int)(GravityFlags)LayoutInflater.Enumeracao(typeof(GravityFlags), gravidade);
                var ancora = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "layout_anchor");
                if (!string.IsNullOrEmpty(ancora)) AnchorId = AtributosXml.IdDe(ancora);
                var nome = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "layout_behavior");
                if (!string.IsNullOrEmpty(nome)) Behavior = CriarComportamento(c, attrs, Android.Host.Recursos.Resolver(nome));
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public int Gravity { get; set; }
            public int AnchorGravity { get; set; }
            public int AnchorId { get; set; } = View.NoId;
            public int InsetEdge { get; set; }
            public int DodgeInsetEdges { get; set; }

            public Behavior Behavior
            {
                get => comportamento;
                set
                {
                    if (comportamento == value) return;
                    comportamento?.OnDetachedFromLayoutParams();
                    comportamento = value;
                    comportamento?.OnAttachedToLayoutParams(this);
                }
            }

            public void SetBehavior(Behavior behavior) => Behavior = behavior;

            static Behavior CriarComportamento(Context c, IAttributeSet attrs, string nome)
            {
                // An unknown or non-Behavior class gives null here, and a class lacking a
                // (Context, IAttributeSet) constructor is built through its parameterless one. The
                // real CoordinatorLayout throws when the class or that constructor is missing.
                var tipo = AndroidX.Fragment.App.Tipos.Achar(nome);
                if (tipo == null || !typeof(Behavior).IsAssignableFrom(tipo)) return null;
                var ctor = tipo.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                return ctor != null ? (Behavior)ctor.Invoke(new object[] { c, attrs }) : (Behavior)Activator.CreateInstance(tipo, true);
            }
        }
    }
}
