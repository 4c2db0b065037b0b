// Stand-in for Android.Net.Uri (Mono.Android): a URI as text, split into scheme, host, path and query.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Android.Net
{
    public abstract class Uri : Java.Lang.Object, Android.OS.IParcelable, IComparable
    {
        protected Uri() { }

        /// <summary>
        /// A null string throws ArgumentNullException here, where Android throws a Java
        /// NullPointerException.
        /// </summary>
        public static Uri Parse(string uriString) => new UriTexto(uriString ?? throw new ArgumentNullException(nameof(uriString)));

        /// <summary>
        /// The path is added as it stands, so a space or '#' in it stays raw; Android's FromFile
        /// encodes the path, so a space becomes %20.
        /// </summary>
        public static Uri FromFile(Java.IO.File file) => new UriTexto("file://" + file.AbsolutePath);

        public static Uri FromParts(string scheme, string ssp, string fragment)
            => new UriTexto(scheme + ":" + System.Uri.EscapeDataString(ssp ?? "") + (fragment != null ? "#" + System.Uri.EscapeDataString(fragment) : ""));

        /// <summary>
        /// EscapeDataString also escapes ! ' ( ) *, which Android's Uri.encode leaves as they are,
        /// so the encoded text can differ from Android's.
        /// </summary>
        public static string Encode(string s) => s == null ? null : System.Uri.EscapeDataString(s);
        public static string Decode(string s) => s == null ? null : System.Uri.UnescapeDataString(s);

        public static readonly Uri Empty = new UriTexto("");

        public abstract string Scheme { get; }
        public abstract string SchemeSpecificPart { get; }
        public abstract string Authority { get; }
        public abstract string Host { get; }
        public abstract int Port { get; }
        public abstract string Path { get; }
        public abstract string Query { get; }
        public abstract string EncodedQuery { get; }
        public abstract string Fragment { get; }
        public abstract IList<string> PathSegments { get; }
        public string LastPathSegment => PathSegments.LastOrDefault();
        public bool IsAbsolute => Scheme != null;
        public bool IsRelative => Scheme == null;

        public string GetQueryParameter(string key)
        {
            var query = EncodedQuery;
            if (query == null) return null;
            foreach (var par in query.Split('&'))
            {
                var igual = par.IndexOf('=');
                var nome = System.Uri.UnescapeDataString(igual < 0 ? par : par.Substring(0, igual));
                // Only the value has '+' turned into a space; a '+' in the key is left as is
                // before the comparison.
                if (nome == key) return igual < 0 ? "" : System.Uri.UnescapeDataString(par.Substring(igual + 1).Replace('+', ' '));
            }
            return null;
        }

        public int CompareTo(object obj) => string.CompareOrdinal(ToString(), obj?.ToString());
        public override bool Equals(object obj) => obj is Uri u && u.ToString() == ToString();
        public override int GetHashCode() => ToString().GetHashCode();

        sealed class UriTexto : Uri
        {
            readonly string texto;

            public UriTexto(string texto) { this.texto = texto; }

            int FimDoEsquema
            {
                get
                {
                    var i = texto.IndexOf(':');
                    return i > 0 && texto.IndexOfAny(new[] { '/', '?', '#' }) is var j && (j < 0 || i < j) ? i : -1;
                }
            }

            public override string Scheme => FimDoEsquema < 0 ? null : texto.Substring(0, FimDoEsquema);

            public override string SchemeSpecificPart
            {
                get
                {
                    var ssp = texto.Substring(FimDoEsquema + 1);
                    var h = ssp.IndexOf('#');
                    return System.Uri.UnescapeDataString(h < 0 ? ssp : ssp.Substring(0, h));
                }
            }

            // scheme://authority/path?query#fragment, as RFC 3986 splits it.
            (string Autoridade, string Caminho, string Consulta, string Fragmento) Partes
            {
                get
                {
                    var resto = texto.Substring(FimDoEsquema + 1);
                    string fragmento = null, consulta = null, autoridade = null;
                    var h = resto.IndexOf('#');
                    if (h >= 0) { fragmento = resto.Substring(h + 1); resto = resto.Substring(0, h); }
                    var q = resto.IndexOf('?');
                    if (q >= 0) { consulta = resto.Substring(q + 1); resto = resto.Substring(0, q); }
                    if (resto.StartsWith("//"))
                    {
                        var fim = resto.IndexOf('/', 2);
                        autoridade = fim < 0 ? resto.Substring(2) : resto.Substring(2, fim - 2);
                        resto = fim < 0 ? "" : resto.Substring(fim);
                    }
                    return (autoridade, resto, consulta, fragmento);
                }
            }

            public override string Authority => Partes.Autoridade;
            public override string Host
            {
                get
                {
                    var a = Authority;
                    if (a == null) return null;
                    var arroba = a.LastIndexOf('@');
                    if (arroba >= 0) a = a.Substring(arroba + 1);
                    var porta = a.LastIndexOf(':');
                    return porta >= 0 ? a.Substring(0, porta) : a;
                }
            }
            public override int Port
            {
                get
                {
                    var a = Authority;
                    var porta = a?.LastIndexOf(':') ?? -1;
                    return porta >= 0 && int.TryParse(a.Substring(porta + 1), out var p) ? p : -1;
                }
            }
            public override string Path => FimDoEsquema >= 0 && !texto.Substring(FimDoEsquema + 1).StartsWith("/") ? null : System.Uri.UnescapeDataString(Partes.Caminho);
            public override string Query => Partes.Consulta == null ? null : System.Uri.UnescapeDataString(Partes.Consulta);
            public override string EncodedQuery => Partes.Consulta;
            public override string Fragment => Partes.Fragmento;
            public override IList<string> PathSegments => (Path ?? "").Split('/', StringSplitOptions.RemoveEmptyEntries).ToList();
            public override string ToString() => texto;
        }
    }
}
