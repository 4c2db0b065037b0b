// Stand-in for the XmlResourceParser behind Android.Util.IAttributeSet (Mono.Android): the attributes of one layout /
// menu XML element, by namespace and name, with references (@id, @string, @dimen...) read through Android.Host.Recursos.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Util;

namespace Android.Views
{
    public class AtributosXml : Java.Lang.Object, IAttributeSet
    {
        readonly Context _context;
        readonly List<XAttribute> _atributos;

        public AtributosXml(Context context, XElement elemento)
        {
            _context = context;
            Elemento = elemento;
            _atributos = elemento.Attributes().Where(a => !a.IsNamespaceDeclaration).ToList();
        }

        /// <summary>The XML element these attributes come from.</summary>
        public XElement Elemento { get; }

        /// <summary>(name, raw value) of the attributes in a namespace ("" for the plain ones such as style / class / layout).</summary>
        public IEnumerable<(string Nome, string Valor)> Pares(string ns)
            => _atributos.Where(a => a.Name.NamespaceName == ns).Select(a => (a.Name.LocalName, a.Value));

        public int AttributeCount => _atributos.Count;
        public string ClassAttribute => (string)Elemento.Attribute("class");
        public string IdAttribute => GetAttributeValue(LayoutInflater.NamespaceAndroid, "id");
        public int StyleAttribute
        {
            get
            {
                var estilo = (string)Elemento.Attribute("style");
                return string.IsNullOrEmpty(estilo) || !estilo.StartsWith("@") ? 0 : IdDe(estilo);
            }
        }
        /// <summary>
        /// Android's parser describes the position by the binary XML file's line number; here it is
        /// only the element's tag, as "&lt;Button&gt;".
        /// </summary>
        public string PositionDescription => $"<{Elemento.Name.LocalName}>";

        public string GetAttributeName(int index) => _atributos[index].Name.LocalName;
        public string GetAttributeNamespace(int index) => _atributos[index].Name.NamespaceName;
        /// <summary>
        /// Android gives the attribute's resource id for framework (android:) attributes as well;
        /// here only app-namespace names get an id, and every other attribute gives 0.
        /// </summary>
        public int GetAttributeNameResource(int index)
        {
            var a = _atributos[index];
            return a.Name.NamespaceName == LayoutInflater.NamespaceApp ? Android.Host.Recursos.Id("attr", a.Name.LocalName) : 0;
        }
        public string GetAttributeValue(int index) => _atributos[index].Value;
        public string GetAttributeValue(string @namespace, string name)
            => Elemento.Attribute(XName.Get(name, @namespace ?? ""))?.Value;

        public bool GetAttributeBooleanValue(string @namespace, string attribute, bool defaultValue)
        {
            var v = Resolvido(@namespace, attribute);
            return v == null ? defaultValue : bool.Parse(v);
        }
        public bool GetAttributeBooleanValue(int index, bool defaultValue)
            => bool.TryParse(Android.Host.Recursos.Resolver(GetAttributeValue(index)), out var b) ? b : defaultValue;
        public int GetAttributeIntValue(string @namespace, string attribute, int defaultValue)
        {
            var v = Resolvido(@namespace, attribute);
            return v == null ? defaultValue : Inteiro(v);
        }
        public int GetAttributeIntValue(int index, int defaultValue)
        {
            var v = Android.Host.Recursos.Resolver(GetAttributeValue(index));
            return v == null ? defaultValue : Inteiro(v);
        }
        public int GetAttributeUnsignedIntValue(string @namespace, string attribute, int defaultValue)
            => GetAttributeIntValue(@namespace, attribute, defaultValue);
        public float GetAttributeFloatValue(string @namespace, string attribute, float defaultValue)
        {
            var v = Resolvido(@namespace, attribute);
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public float GetAttributeFloatValue(int index, float defaultValue)
        {
            var v = Android.Host.Recursos.Resolver(GetAttributeValue(index));
            return v == null ? defaultValue : float.Parse(v, CultureInfo.InvariantCulture);
        }
        public int GetAttributeResourceValue(string @namespace, string attribute, int defaultValue)
        {
            var v = GetAttributeValue(@namespace, attribute);
            return v != null && v.StartsWith("@") ? IdDe(v) : defaultValue;
        }
        public int GetAttributeResourceValue(int index, int defaultValue)
        {
            var v = GetAttributeValue(index);
            return v != null && v.StartsWith("@") ? IdDe(v) : defaultValue;
        }
        public int GetAttributeListValue(string @namespace, string attribute, string[] options, int defaultValue)
        {
            var v = Resolvido(@namespace, attribute);
            var i = v == null ? -1 : Array.IndexOf(options, v);
            return i < 0 ? defaultValue : i;
        }

        string Resolvido(string ns, string nome)
        {
            var v = GetAttributeValue(ns, nome);
            return v == null ? null : Android.Host.Recursos.Resolver(v);
        }

        static int Inteiro(string v)
            => v.StartsWith("0x", StringComparison.OrdinalIgnoreCase) ? Convert.ToInt32(v.Substring(2), 16)
             : v.StartsWith("#") ? Android.Graphics.Color.ParseColor(v).ToArgb()
             : int.Parse(v, CultureInfo.InvariantCulture);

        /// <summary>"@+id/x", "@id/x", "@layout/y", "@android:id/text1" -> the resource's int.</summary>
        public static int IdDe(string referencia) => Android.Host.Recursos.Referencia(referencia);

        /// <summary>"16dp" / "12sp" / "3px" / "@dimen/x" -> pixels (or, with escala false, the plain number).</summary>
        public static float Dimensao(Context context, string valor, bool escala = true)
        {
            var v = Android.Host.Recursos.Resolver(valor).Trim();
            if (escala) return Android.Host.Recursos.DimensaoDoTexto(v);
            int fim = v.Length;
            while (fim > 0 && char.IsLetter(v[fim - 1])) fim--;
            return float.Parse(v.Substring(0, fim), CultureInfo.InvariantCulture);
        }
    }
}
