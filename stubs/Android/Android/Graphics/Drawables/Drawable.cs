// Stand-in for Android.Graphics.Drawables.Drawable (Mono.Android): bounds, intrinsic size, alpha, tint and colour filter;
// Drawable.DoRecurso builds the drawable a resource names (colour, bitmap file, <shape>, <vector>, <selector>...).
using System;
using System.IO;
using System.Xml.Linq;
using Android.Content;
using Android.Content.Res;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable() { }
        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Rect Bounds { get; set; } = new Rect();
        public virtual int IntrinsicWidth => -1;
        public virtual int IntrinsicHeight => -1;
        public virtual int MinimumWidth => Math.Max(0, IntrinsicWidth);
        public virtual int MinimumHeight => Math.Max(0, IntrinsicHeight);
        public virtual int Alpha { get; set; } = 255;
        public virtual ColorFilter ColorFilter { get; set; }
        public ColorStateList TintList { get; private set; }
        public int[] State { get; private set; } = Array.Empty<int>();
        public int Level { get; private set; }
        public bool IsVisible { get; private set; } = true;
        public virtual bool IsStateful => false;
        /// <summary>The resource it was built from (0 when made in code).</summary>
        public int RecursoId { get; internal set; }
        public virtual Drawable Current => this;

        public void SetBounds(int left, int top, int right, int bottom) => Bounds = new Rect(left, top, right, bottom);
        public void SetBounds(Rect bounds) => Bounds = new Rect(bounds);
        public Rect CopyBounds() => new Rect(Bounds);
        public abstract void Draw(Canvas canvas);
        public virtual Drawable Mutate() => this;
        public virtual void SetColorFilter(ColorFilter colorFilter) => ColorFilter = colorFilter;
        public void SetColorFilter(Color color, PorterDuff.Mode mode) => ColorFilter = new PorterDuffColorFilter(color, mode);
        public void ClearColorFilter() => ColorFilter = null;
        public virtual void SetTint(int tintColor) => SetTintList(ColorStateList.ValueOf(new Color(tintColor)));
        public virtual void SetTintList(ColorStateList tint) => TintList = tint;
        public virtual void SetTintMode(PorterDuff.Mode tintMode) { }
        public virtual bool SetState(int[] stateSet) { State = stateSet ?? Array.Empty<int>(); return IsStateful; }
        public bool SetLevel(int level) { Level = level; return true; }
        public virtual bool SetVisible(bool visible, bool restart) { var mudou = IsVisible != visible; IsVisible = visible; return mudou; }
        public void InvalidateSelf() { }
        public virtual ConstantState GetConstantState() => new EstadoConstante(this);

        public abstract class ConstantState : Java.Lang.Object
        {
            public abstract Drawable NewDrawable();
            public virtual Drawable NewDrawable(Resources res) => NewDrawable();
        }

        sealed class EstadoConstante : ConstantState
        {
            readonly Drawable _origem;
            public EstadoConstante(Drawable origem) { _origem = origem; }
            public override Drawable NewDrawable()
            {
                var copia = (Drawable)_origem.MemberwiseClone();
                copia.Bounds = new Rect(_origem.Bounds);
                return copia;
            }
        }

        public static Drawable CreateFromPath(string pathName)
        {
            var bitmap = BitmapFactory.DecodeFile(pathName);
            return bitmap == null ? null : new BitmapDrawable(null, bitmap);
        }
        public static Drawable CreateFromStream(Stream @is, string srcName)
        {
            var bitmap = BitmapFactory.DecodeStream(@is);
            return bitmap == null ? null : new BitmapDrawable(null, bitmap);
        }

        /// <summary>
        /// The drawable of a resource (Resources.GetDrawable, SetBackgroundResource, SetImageResource...): a color resource
        /// as a ColorDrawable, an image file as a BitmapDrawable, a &lt;shape&gt; as a GradientDrawable, a &lt;vector&gt;
        /// with its size, anything else (selector, layer-list...) as a plain drawable of that resource.
        /// </summary>
        public static Drawable DoRecurso(Context context, int id)
        {
            var tipo = Android.Host.Recursos.Tipo(id) ?? throw new Resources.NotFoundException($"Resource ID #0x{id:x}");
            Drawable d;
            if (tipo == "color" && Android.Host.Recursos.Xml(id) == null)
                d = new ColorDrawable(new Color(Android.Host.Recursos.Cor(id)));
            else
            {
                var arquivo = Android.Host.Recursos.Arquivo(id);
                if (arquivo != null && !arquivo.EndsWith(".xml", StringComparison.OrdinalIgnoreCase))
                    d = CreateFromPath(arquivo) ?? new DrawableDeRecurso(null);
                else
                    d = DoXml(Android.Host.Recursos.Xml(id));
            }
            d.RecursoId = id;
            return d;
        }

        static Drawable DoXml(XElement xml)
        {
            XNamespace a = Android.Host.Recursos.NsAndroid;
            switch (xml?.Name.LocalName)
            {
                case "shape":
                    var g = new GradientDrawable();
                    var cor = (string)xml.Element("solid")?.Attribute(a + "color");
                    if (cor != null && !cor.StartsWith("?")) g.SetColor(Android.Host.Recursos.CorDoTexto(Android.Host.Recursos.Resolver(cor)));
                    var raio = (string)xml.Element("corners")?.Attribute(a + "radius");
                    if (raio != null) g.SetCornerRadius(Dim(raio));
                    var tam = xml.Element("size");
                    if (tam != null) g.SetSize((int)Dim((string)tam.Attribute(a + "width") ?? "-1"), (int)Dim((string)tam.Attribute(a + "height") ?? "-1"));
                    return g;
                case "color":
                    return new ColorDrawable(new Color(Android.Host.Recursos.CorDoTexto(Android.Host.Recursos.Resolver((string)xml.Attribute(a + "color")))));
                case "vector":
                    return new DrawableDeRecurso(xml) { Largura = (int)Dim((string)xml.Attribute(a + "width") ?? "-1"), Altura = (int)Dim((string)xml.Attribute(a + "height") ?? "-1") };
                default:
                    return new DrawableDeRecurso(xml);
            }
        }

        static float Dim(string v) => Android.Host.Recursos.DimensaoDoTexto(Android.Host.Recursos.Resolver(v));
    }

    /// <summary>A drawable read from a resource file the device doesn't paint (vector, selector, layer-list...).</summary>
    public class DrawableDeRecurso : Drawable
    {
        public DrawableDeRecurso(XElement xml) { Xml = xml; }
        public XElement Xml { get; }
        internal int Largura { get; set; } = -1;
        internal int Altura { get; set; } = -1;
        public override int IntrinsicWidth => Largura;
        public override int IntrinsicHeight => Altura;
        public override bool IsStateful => Xml?.Name.LocalName == "selector";
        public override void Draw(Canvas canvas) => canvas.DrawRect(Bounds, null);
    }

    public class ColorDrawable : Drawable
    {
        public ColorDrawable() { }
        public ColorDrawable(Color color) { Color = color; }
        public Color Color { get; set; }
        public override int Alpha { get => Color.A; set => Color = new Color(Color.R, Color.G, Color.B, (byte)value); }
        public override void Draw(Canvas canvas) => canvas.DrawColor(Color);
    }

    public class BitmapDrawable : Drawable
    {
        public BitmapDrawable() { }
        public BitmapDrawable(Resources res, Bitmap bitmap) { Bitmap = bitmap; }
        public BitmapDrawable(Resources res, string filepath) { Bitmap = BitmapFactory.DecodeFile(filepath); }
        [Obsolete] public BitmapDrawable(Bitmap bitmap) { Bitmap = bitmap; }
        public Bitmap Bitmap { get; private set; }
        public override int IntrinsicWidth => Bitmap?.Width ?? -1;
        public override int IntrinsicHeight => Bitmap?.Height ?? -1;
        public override void Draw(Canvas canvas)
        {
            if (Bitmap != null) canvas.DrawBitmap(Bitmap, null, Bounds, null);
        }
    }

    public class GradientDrawable : Drawable
    {
        int _largura = -1, _altura = -1;
        public GradientDrawable() { }
        public GradientDrawable(Orientation orientation, int[] colors) { GradientOrientation = orientation; Cores = colors; }

        public Color? CorSolida { get; private set; }
        public ColorStateList CorDoEstado { get; private set; }
        public int[] Cores { get; private set; }
        public Orientation GradientOrientation { get; set; }
        public float CornerRadius { get; private set; }
        public float[] CornerRadii { get; private set; }
        public int StrokeWidth { get; private set; }
        public Color StrokeColor { get; private set; }
        public ShapeType Shape { get; set; }
        public override int IntrinsicWidth => _largura;
        public override int IntrinsicHeight => _altura;

        public void SetColor(int argb) => CorSolida = new Color(argb);
        public void SetColor(Color argb) => CorSolida = argb;
        public void SetColor(ColorStateList colorStateList) { CorDoEstado = colorStateList; CorSolida = colorStateList == null ? null : new Color(colorStateList.DefaultColor); }
        public void SetColors(int[] colors) => Cores = colors;
        public void SetCornerRadius(float radius) => CornerRadius = radius;
        public void SetCornerRadii(float[] radii) => CornerRadii = radii;
        public void SetStroke(int width, Color color) { StrokeWidth = width; StrokeColor = color; }
        public void SetShape(ShapeType shape) => Shape = shape;
        public void SetSize(int width, int height) { _largura = width; _altura = height; }
        public override void Draw(Canvas canvas)
        {
            if (CorSolida != null) canvas.DrawRect(Bounds, new Paint { Color = CorSolida.Value });
        }

        public enum Orientation { TopBottom, TrBl, RightLeft, BrTl, BottomTop, BlTr, LeftRight, TlBr }
    }

    public enum ShapeType { Rectangle = 0, Oval = 1, Line = 2, Ring = 3 }
}
