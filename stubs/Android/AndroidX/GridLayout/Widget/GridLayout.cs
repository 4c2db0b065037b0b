// Stand-in for AndroidX.GridLayout.Widget.GridLayout (androidx.gridlayout): a group placing its children in rows and
// columns; each child's LayoutParams holds its row and column Spec (start, size, alignment, weight).
using System;
using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;

namespace AndroidX.GridLayout.Widget
{
    public class GridLayout : ViewGroup
    {
        public const int Horizontal = 0;
        public const int Vertical = 1;
        public const int Undefined = int.MinValue;

        public static readonly Alignment StartAlignment = new Alignment("START");
        public static readonly Alignment EndAlignment = new Alignment("END");
        public static readonly Alignment CenterAlignment = new Alignment("CENTER");
        public static readonly Alignment FillAlignment = new Alignment("FILL");

        public GridLayout(Context context) : base(context) { }
        /// <summary>
        /// Of the XML attributes only columnCount and rowCount are read here; androidx also reads
        /// orientation, useDefaultMargins, alignmentMode and the other grid attributes, which keep
        /// their defaults in this stub.
        /// </summary>
        public GridLayout(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            var colunas = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "columnCount");
            if (int.TryParse(colunas, out var c)) ColumnCount = c;
            var linhas = attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "rowCount");
            if (int.TryParse(linhas, out var l)) RowCount = l;
        }
        /// <summary>
        /// defStyleAttr is ignored here, whereas androidx applies that style.
        /// </summary>
        public GridLayout(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs) { }
        protected GridLayout(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public int ColumnCount { get; set; } = Undefined;
        public int RowCount { get; set; } = Undefined;
        public int Orientation { get; set; } = Horizontal;
        public bool UseDefaultMargins { get; set; }

        public static Spec InvokeSpec(int start) => new Spec(start, 1, null, 0f);
        public static Spec InvokeSpec(int start, int size) => new Spec(start, size, null, 0f);
        public static Spec InvokeSpec(int start, float weight) => new Spec(start, 1, null, weight);
        public static Spec InvokeSpec(int start, Alignment alignment) => new Spec(start, 1, alignment, 0f);
        public static Spec InvokeSpec(int start, Alignment alignment, float weight) => new Spec(start, 1, alignment, weight);
        public static Spec InvokeSpec(int start, int size, Alignment alignment) => new Spec(start, size, alignment, 0f);
        public static Spec InvokeSpec(int start, int size, Alignment alignment, float weight) => new Spec(start, size, alignment, weight);

        public sealed class Alignment : Java.Lang.Object
        {
            readonly string nome;
            internal Alignment(string nome) { this.nome = nome; }
            public override string ToString() => nome;
        }

        public sealed class Spec : Java.Lang.Object
        {
            internal Spec(int inicio, int tamanho, Alignment alinhamento, float peso)
            {
                Inicio = inicio; Tamanho = tamanho; Alinhamento = alinhamento; Peso = peso;
            }
            internal int Inicio { get; }
            internal int Tamanho { get; }
            internal Alignment Alinhamento { get; }
            internal float Peso { get; }
        }

        public new class LayoutParams : MarginLayoutParams
        {
            public LayoutParams() : this(InvokeSpec(Undefined), InvokeSpec(Undefined)) { }
            public LayoutParams(Spec rowSpec, Spec columnSpec) : base(WrapContent, WrapContent)
            {
                RowSpec = rowSpec;
                ColumnSpec = columnSpec;
            }
            public LayoutParams(int width, int height) : base(width, height) { RowSpec = InvokeSpec(Undefined); ColumnSpec = InvokeSpec(Undefined); }
            public LayoutParams(ViewGroup.LayoutParams source) : base(source)
            {
                var g = source as LayoutParams;
                RowSpec = g?.RowSpec ?? InvokeSpec(Undefined);
                ColumnSpec = g?.ColumnSpec ?? InvokeSpec(Undefined);
            }
            /// <summary>
            /// Only layout_row and layout_column are read, each as a one-cell spec with no
            /// alignment or weight; androidx also reads layout_rowSpan, layout_columnSpan,
            /// layout_gravity and the row and column weights.
            /// </summary>
            public LayoutParams(Context c, IAttributeSet attrs) : base(c, attrs)
            {
                int linha = int.TryParse(attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "layout_row"), out var l) ? l : Undefined;
                int coluna = int.TryParse(attrs?.GetAttributeValue(LayoutInflater.NamespaceApp, "layout_column"), out var k) ? k : Undefined;
                RowSpec = InvokeSpec(linha);
                ColumnSpec = InvokeSpec(coluna);
            }
            protected LayoutParams(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

            public Spec RowSpec { get; set; }
            public Spec ColumnSpec { get; set; }
        }
    }
}
