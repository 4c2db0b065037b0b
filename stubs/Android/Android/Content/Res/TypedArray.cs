// Stand-in for Android.Content.Res.TypedArray (Mono.Android): the values of a styleable's attributes for one view, taken
// from the XML attributes, then the styles, then the theme, and read as the type asked for.
using System;
using System.Collections.Generic;
using System.Globalization;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Util;

namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        readonly Resources resources;
        readonly int[] atributos;
        readonly string[] valores;
        readonly Resources.Theme tema;
        bool reciclado;

        internal TypedArray(Resources resources, int[] attrs, IAttributeSet set, Resources.Theme theme,
            IList<IReadOnlyDictionary<string, string>> estilos = null)
        {
            this.resources = resources;
            atributos = attrs ?? new int[0];
            tema = theme;
            valores = new string[atributos.Length];
            for (int i = 0; i < atributos.Length; i++)
            {
                var nome = Recursos.Nome(atributos[i]);
                if (nome == null) continue;
                string valor = null;
                if (set != null)
                    valor = nome.StartsWith("android:")
                        ? set.GetAttributeValue(Recursos.NsAndroid, nome.Substring(8))
                        : set.GetAttributeValue(Recursos.NsApp, nome);
                if (valor == null && estilos != null)
                    foreach (var estilo in estilos)
                        if (estilo.TryGetValue(nome, out valor)) break;
                if (valor == null && theme != null) valor = theme.Valor(atributos[i]);
                // "?attr/x" in the XML or a style reads the theme's item.
                if (valor != null && valor.StartsWith("?") && theme != null)
                    valor = theme.Valor(Recursos.Referencia(valor));
                valores[i] = valor;
            }
        }

        public Resources Resources => resources;

        public int IndexCount => Array.FindAll(valores, v => v != null).Length;

        public int Length() => valores.Length;

        public int GetIndex(int at)
        {
            for (int i = 0, n = 0; i < valores.Length; i++)
                if (valores[i] != null && n++ == at) return i;
            throw new IndexOutOfRangeException();
        }

        string Bruto(int index)
        {
            if (reciclado) throw new Java.Lang.RuntimeException("Cannot make calls to a recycled instance!");
            return index >= 0 && index < valores.Length ? valores[index] : null;
        }

        public bool HasValue(int index) => Bruto(index) != null && Bruto(index) != "@null";

        public bool HasValueOrEmpty(int index) => Bruto(index) != null;

        public string GetString(int index)
        {
            var v = Bruto(index);
            return v == null || v == "@null" ? null : Recursos.Resolver(v);
        }

        public string GetText(int index) => GetString(index);

        public Java.Lang.ICharSequence GetTextFormatted(int index) => GetString(index) is string t ? new Java.Lang.String(t) : null;

        public string GetNonResourceString(int index)
        {
            var v = Bruto(index);
            return v != null && !v.StartsWith("@") ? v : null;
        }

        public bool GetBoolean(int index, bool defValue)
        {
            var v = GetString(index);
            return v == null ? defValue : bool.Parse(v);
        }

        public int GetInt(int index, int defValue)
        {
            var v = GetString(index);
            if (v == null) return defValue;
            if (v.StartsWith("#")) return Recursos.CorDoTexto(v);
            if (v.StartsWith("0x")) return int.Parse(v.Substring(2), NumberStyles.HexNumber);
            if (int.TryParse(v, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n)) return n;
            var nome = Recursos.Nome(atributos[index]);
            return Recursos.ValorDoAtributo(nome, v) ?? throw new FormatException($"Valor '{v}' do atributo {nome} não é um inteiro");
        }

        public int GetInteger(int index, int defValue) => GetInt(index, defValue);

        public float GetFloat(int index, float defValue)
        {
            var v = GetString(index);
            return v == null ? defValue : float.Parse(v, CultureInfo.InvariantCulture);
        }

        public Android.Graphics.Color GetColor(int index, int defValue)
        {
            var v = Bruto(index);
            if (v == null || v == "@null") return new Android.Graphics.Color(defValue);
            var id = Recursos.Referencia(v);
            if (id != 0 && Recursos.Tipo(id) == "color") return new Android.Graphics.Color(Recursos.Cor(id));
            return new Android.Graphics.Color(Recursos.CorDoTexto(Recursos.Resolver(v)));
        }

        public ColorStateList GetColorStateList(int index)
        {
            var v = Bruto(index);
            if (v == null || v == "@null") return null;
            var id = Recursos.Referencia(v);
            if (id != 0 && Recursos.Tipo(id) == "color") return ColorStateList.DoRecurso(id);
            return ColorStateList.ValueOf(new Android.Graphics.Color(Recursos.CorDoTexto(Recursos.Resolver(v))));
        }

        public float GetDimension(int index, float defValue)
        {
            var v = GetString(index);
            return v == null ? defValue : Recursos.DimensaoDoTexto(v);
        }

        public int GetDimensionPixelSize(int index, int defValue)
        {
            var v = GetString(index);
            // Adds 0.5 and truncates, so 0.3 px gives 0 and -2.4 px gives -1. Android rounds away
            // from zero and turns any nonzero size under one pixel into 1 or -1, so it gives 1 and
            // -2 for those.
            return v == null ? defValue : (int)(Recursos.DimensaoDoTexto(v) + 0.5f);
        }

        public int GetDimensionPixelOffset(int index, int defValue)
        {
            var v = GetString(index);
            return v == null ? defValue : (int)Recursos.DimensaoDoTexto(v);
        }

        public int GetLayoutDimension(int index, int defValue)
        {
            var v = GetString(index);
            if (v == null) return defValue;
            if (v == "match_parent" || v == "fill_parent") return -1;
            if (v == "wrap_content") return -2;
            return (int)Recursos.DimensaoDoTexto(v);
        }

        public int GetLayoutDimension(int index, string name)
            => HasValue(index) ? GetLayoutDimension(index, 0) : throw new Java.Lang.RuntimeException($"You must supply a {name} attribute.");

        public int GetResourceId(int index, int defValue)
        {
            var v = Bruto(index);
            var id = v == null ? 0 : Recursos.Referencia(v);
            return id != 0 ? id : defValue;
        }

        public Drawable GetDrawable(int index)
        {
            var v = Bruto(index);
            if (v == null || v == "@null") return null;
            var id = Recursos.Referencia(v);
            if (id != 0) return resources.GetDrawable(id, tema);
            return new ColorDrawable(new Android.Graphics.Color(Recursos.CorDoTexto(Recursos.Resolver(v))));
        }

        public string[] GetTextArray(int index)
        {
            var id = GetResourceId(index, 0);
            return id == 0 ? null : Recursos.Lista(id);
        }

        public bool GetValue(int index, TypedValue outValue)
        {
            var v = Bruto(index);
            if (v == null) return false;
            Preencher(outValue, v, true);
            return true;
        }

        public void Recycle()
        {
            if (reciclado) throw new Java.Lang.RuntimeException(ToString() + " recycled twice!");
            reciclado = true;
        }

        /// <summary>Fills a TypedValue from a value as written in XML (a reference, a colour, a dimension, a number, text).</summary>
        internal static void Preencher(TypedValue outValue, string valor, bool resolverReferencias)
        {
            outValue.ResourceId = 0;
            outValue.String = null;
            var id = Recursos.Referencia(valor);
            if (id != 0)
            {
                outValue.ResourceId = id;
                outValue.Type = DataType.Reference;
                outValue.Data = id;
                if (!resolverReferencias) return;
                switch (Recursos.Tipo(id))
                {
                    case "color" when Recursos.Xml(id) == null:
                        outValue.Type = DataType.IntColorArgb8;
                        outValue.Data = Recursos.Cor(id);
                        return;
                    case "string":
                        outValue.Type = DataType.String;
                        outValue.String = Recursos.Texto(id);
                        return;
                    case "dimen":
                        outValue.Type = DataType.Dimension;
                        outValue.FloatValue = Recursos.Dimensao(id);
                        return;
                    case "bool":
                        outValue.Type = DataType.IntBoolean;
                        outValue.Data = Recursos.Booleano(id) ? -1 : 0;
                        return;
                    case "integer":
                        outValue.Type = DataType.IntDec;
                        outValue.Data = Recursos.Inteiro(id);
                        return;
                    default:
                        outValue.String = Recursos.Nome(id);
                        return;
                }
            }
            if (valor.StartsWith("#"))
            {
                outValue.Type = DataType.IntColorArgb8;
                outValue.Data = Recursos.CorDoTexto(valor);
            }
            else if (valor == "true" || valor == "false")
            {
                outValue.Type = DataType.IntBoolean;
                outValue.Data = valor == "true" ? -1 : 0;
            }
            else if (int.TryParse(valor, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n))
            {
                outValue.Type = DataType.IntDec;
                outValue.Data = n;
            }
            else
            {
                try
                {
                    outValue.FloatValue = Recursos.DimensaoDoTexto(valor);
                    outValue.Type = DataType.Dimension;
                }
                catch (FormatException)
                {
                    outValue.Type = DataType.String;
                    outValue.String = valor;
                }
            }
        }
    }
}
