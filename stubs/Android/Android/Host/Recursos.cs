// Part of the device stand-in: the app's resources. Maps the ids of the Resource classes (the app's and the
// framework's) to their type and name, and reads the res/ tree (layout/, values/, menu/, navigation/, ...) behind them.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace Android.Host
{
    /// <summary>
    /// Keeps a registry of resource ids, filled by reflection over Resource classes (the
    /// framework's is registered in the static constructor), and answers lookups by id or by type
    /// and name. Values are read lazily from the values folders under Pasta and cached until Pasta
    /// is set again; the plain folder wins over qualified ones. Strings, colours, dimensions,
    /// booleans, integers and arrays come from those values, with @ references followed through
    /// Resolver. Framework names carrying the android: prefix come from small built-in tables
    /// instead of files. Styles are merged parent first, and FormatarJava imitates Java's
    /// String.format.
    /// </summary>
    public static class Recursos
    {
        public const string NsAndroid = "http://schemas.android.com/apk/res/android";
        public const string NsApp = "http://schemas.android.com/apk/res-auto";

        static readonly object trava = new object();
        static readonly Dictionary<int, (string Tipo, string Nome)> porId = new Dictionary<int, (string, string)>();
        static readonly Dictionary<(string Tipo, string Nome), int> porNome = new Dictionary<(string, string), int>();
        static readonly Dictionary<string, int[]> styleables = new Dictionary<string, int[]>();
        static readonly Dictionary<string, XElement> arquivosXml = new Dictionary<string, XElement>();
        static Dictionary<(string Tipo, string Nome), XElement> valores;
        static Dictionary<string, XElement> atributos;
        static string pasta;

        static readonly Dictionary<string, string> tiposPorClasse = new Dictionary<string, string>
        {
            ["Id"] = "id", ["Layout"] = "layout", ["String"] = "string", ["Color"] = "color", ["Drawable"] = "drawable",
            ["Menu"] = "menu", ["Style"] = "style", ["Styleable"] = "styleable", ["Dimension"] = "dimen",
            ["Animation"] = "anim", ["Attribute"] = "attr", ["Boolean"] = "bool", ["Mipmap"] = "mipmap",
            ["Navigation"] = "navigation", ["Integer"] = "integer", ["Array"] = "array", ["Font"] = "font",
            ["Raw"] = "raw", ["Xml"] = "xml", ["Plurals"] = "plurals", ["Animator"] = "animator",
            ["Interpolator"] = "interpolator", ["Transition"] = "transition", ["Fraction"] = "fraction"
        };

        // The few framework values the app reads (android.R.color, android.R.string); their ids come from Android.Resource.
        static readonly Dictionary<string, string> valoresDoSistema = new Dictionary<string, string>
        {
            ["color/black"] = "#FF000000", ["color/white"] = "#FFFFFFFF", ["color/transparent"] = "#00000000",
            ["color/darker_gray"] = "#FFAAAAAA", ["color/holo_green_dark"] = "#FF669900", ["color/holo_red_dark"] = "#FFCC0000",
            ["color/holo_green_light"] = "#FF99CC00", ["color/holo_red_light"] = "#FFFF4444", ["color/holo_blue_dark"] = "#FF0099CC",
            ["color/holo_blue_light"] = "#FF33B5E5", ["color/holo_orange_dark"] = "#FFFF8800", ["color/holo_orange_light"] = "#FFFFBB33",
            ["string/ok"] = "OK", ["string/cancel"] = "Cancel", ["string/yes"] = "OK", ["string/no"] = "Cancel",
            ["string/copy"] = "Copy", ["string/paste"] = "Paste", ["string/untitled"] = "<Untitled>"
        };

        // The framework layouts the app inflates (android.R.layout), in their plain form.
        static readonly Dictionary<string, string> layoutsDoSistema = new Dictionary<string, string>
        {
            ["simple_list_item_1"] = "<TextView xmlns:android=\"" + NsAndroid + "\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />",
            ["simple_list_item_2"] = "<TwoLineListItem xmlns:android=\"" + NsAndroid + "\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\"><TextView android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" /><TextView android:id=\"@android:id/text2\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" /></TwoLineListItem>",
            ["simple_spinner_item"] = "<TextView xmlns:android=\"" + NsAndroid + "\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />",
            ["simple_spinner_dropdown_item"] = "<CheckedTextView xmlns:android=\"" + NsAndroid + "\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />",
            ["simple_dropdown_item_1line"] = "<TextView xmlns:android=\"" + NsAndroid + "\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />",
            ["simple_list_item_checked"] = "<CheckedTextView xmlns:android=\"" + NsAndroid + "\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />",
            ["select_dialog_item"] = "<TextView xmlns:android=\"" + NsAndroid + "\" android:id=\"@android:id/text1\" android:layout_width=\"match_parent\" android:layout_height=\"wrap_content\" />"
        };

        static Recursos()
        {
            Registrar(typeof(Android.Resource));
        }

        /// <summary>Folder holding the app's res/ tree; by default the Resources folder beside the program.</summary>
        public static string Pasta
        {
            get => pasta ??= Path.Combine(AppContext.BaseDirectory, "Resources");
            set
            {
                lock (trava)
                {
                    pasta = value;
                    valores = null;
                    atributos = null;
                    arquivosXml.Clear();
                }
            }
        }

        /// <summary>Screen density (pixels per dp) used for dimensions; the device's DisplayMetrics reads it.</summary>
        public static float Densidade { get; set; } = 2.75f;

        /// <summary>Pixels per sp (density times the user's font scale).</summary>
        public static float DensidadeDaFonte { get; set; } = 2.75f;

        /// <summary>Registers the ids of a Resource class (nested classes Id, Layout, String, ...; Styleable's int[] too).</summary>
        public static void Registrar(Type resourceClass)
        {
            var doSistema = resourceClass == typeof(Android.Resource);
            lock (trava)
            {
                foreach (var classe in resourceClass.GetNestedTypes(BindingFlags.Public | BindingFlags.NonPublic))
                {
                    var tipo = classe.GetCustomAttribute<RecursoAttribute>()?.Nome;
                    if (tipo == null && !tiposPorClasse.TryGetValue(classe.Name, out tipo)) continue;
                    foreach (var campo in classe.GetFields(BindingFlags.Public | BindingFlags.Static))
                    {
                        var nome = campo.GetCustomAttribute<RecursoAttribute>()?.Nome ?? campo.Name;
                        if (doSistema) nome = "android:" + nome;
                        var valor = campo.GetValue(null);
                        if (valor is int id)
                        {
                            if (tipo == "styleable") continue;
                            porId[id] = (tipo, nome);
                            porNome[(tipo, NomeNormalizado(tipo, nome))] = id;
                        }
                        else if (valor is int[] lista && tipo == "styleable")
                            styleables[nome] = lista;
                    }
                }
            }
        }

        static string NomeNormalizado(string tipo, string nome) => tipo == "style" ? nome.Replace('.', '_') : nome;

        /// <summary>The resource's name ("activity_main"; framework ones as "android:text1"), or null if unknown.</summary>
        public static string Nome(int id)
        {
            lock (trava) return porId.TryGetValue(id, out var r) ? r.Nome : null;
        }

        /// <summary>The resource's type ("layout", "id", "string", ...), or null if unknown.</summary>
        public static string Tipo(int id)
        {
            lock (trava) return porId.TryGetValue(id, out var r) ? r.Tipo : null;
        }

        /// <summary>The id of a resource by type and name ("android:" prefix for the framework's); 0 if there is none.</summary>
        public static int Id(string tipo, string nome)
        {
            if (nome == null) return 0;
            lock (trava) return porNome.TryGetValue((tipo, NomeNormalizado(tipo, nome)), out var id) ? id : 0;
        }

        /// <summary>The attribute ids of a styleable (Resource.Styleable.X), or null.</summary>
        public static int[] Styleable(string nome)
        {
            lock (trava) return styleables.TryGetValue(nome, out var lista) ? lista : null;
        }

        public static bool EhDoSistema(int id) => ((uint)id >> 24) == 0x01;

        /// <summary>
        /// The id named by a reference: "@string/x", "@+id/y", "@android:color/white", "?attr/z", "@*android:id/w"; 0 if it
        /// isn't one or names nothing.
        /// </summary>
        public static int Referencia(string valor)
        {
            var r = LerReferencia(valor);
            return r == null ? 0 : Id(r.Value.Tipo, r.Value.Nome);
        }

        static (string Tipo, string Nome)? LerReferencia(string valor)
        {
            if (string.IsNullOrEmpty(valor) || (valor[0] != '@' && valor[0] != '?') || valor == "@null") return null;
            var m = Regex.Match(valor, @"^[@?][+*]?(?:(?<pacote>[\w.]+):)?(?:(?<tipo>[a-z\-]+)/)?(?<nome>[\w.]+)$");
            if (!m.Success) return null;
            var tipo = m.Groups["tipo"].Success ? m.Groups["tipo"].Value : "attr";
            var nome = m.Groups["nome"].Value;
            if (m.Groups["pacote"].Success && m.Groups["pacote"].Value == "android") nome = "android:" + nome;
            return (tipo, nome);
        }

        /// <summary>The XML of a layout, menu, navigation, anim, xml, drawable or color resource; null if it has no file.</summary>
        public static XElement Xml(int id)
        {
            var tipo = Tipo(id);
            var nome = Nome(id);
            if (tipo == null) return null;
            lock (trava)
            {
                var chave = tipo + "/" + nome;
                if (arquivosXml.TryGetValue(chave, out var xml)) return xml;
                // Of the framework's XML, only the layouts in layoutsDoSistema exist here. Any
                // other android: resource gives null, and that null is cached, while Android loads
                // the framework's real file.
                if (nome.StartsWith("android:"))
                    xml = tipo == "layout" && layoutsDoSistema.TryGetValue(nome.Substring(8), out var texto) ? XElement.Parse(texto) : null;
                else
                {
                    var arquivo = Arquivo(tipo, nome, ".xml");
                    xml = arquivo == null ? null : XElement.Load(arquivo);
                }
                arquivosXml[chave] = xml;
                return xml;
            }
        }

        /// <summary>The file behind a drawable, mipmap, raw, font or xml resource (any extension), or null.</summary>
        public static string Arquivo(int id)
        {
            var tipo = Tipo(id);
            var nome = Nome(id);
            if (tipo == null || nome.StartsWith("android:")) return null;
            return Arquivo(tipo, nome, null);
        }

        static string Arquivo(string tipo, string nome, string extensao)
        {
            if (!Directory.Exists(Pasta)) return null;
            // The plain folder first ("layout"), then the qualified ones ("layout-land", "drawable-hdpi", ...).
            var pastas = Directory.GetDirectories(Pasta)
                .Where(p => { var n = Path.GetFileName(p); return n == tipo || n.StartsWith(tipo + "-"); })
                .OrderBy(p => Path.GetFileName(p).Length);
            foreach (var p in pastas)
            {
                if (extensao != null)
                {
                    var arquivo = Path.Combine(p, nome + extensao);
                    if (File.Exists(arquivo)) return arquivo;
                }
                else
                {
                    var arquivo = Directory.GetFiles(p, nome + ".*").FirstOrDefault();
                    if (arquivo != null) return arquivo;
                }
            }
            return null;
        }

        static Dictionary<(string Tipo, string Nome), XElement> Valores
        {
            get
            {
                lock (trava)
                {
                    if (valores != null) return valores;
                    valores = new Dictionary<(string, string), XElement>();
                    atributos = new Dictionary<string, XElement>();
                    if (!Directory.Exists(Pasta)) return valores;
                    var pastas = Directory.GetDirectories(Pasta)
                        .Where(p => { var n = Path.GetFileName(p); return n == "values" || n.StartsWith("values-"); })
                        .OrderBy(p => Path.GetFileName(p).Length);
                    foreach (var p in pastas)
                        foreach (var arquivo in Directory.GetFiles(p, "*.xml").OrderBy(a => a, StringComparer.Ordinal))
                            foreach (var e in XElement.Load(arquivo).Elements())
                                Guardar(e);
                    return valores;
                }
            }
        }

        static void Guardar(XElement e)
        {
            var nome = (string)e.Attribute("name");
            if (nome == null) return;
            string tipo;
            switch (e.Name.LocalName)
            {
                case "string-array": case "integer-array": case "array": tipo = "array"; break;
                case "dimen": tipo = "dimen"; break;
                case "item": tipo = (string)e.Attribute("type"); break;
                case "declare-styleable":
                    foreach (var attr in e.Elements("attr"))
                        if (attr.HasElements || attr.Attribute("format") != null) GuardarAtributo(attr);
                    return;
                case "attr": GuardarAtributo(e); return;
                default: tipo = e.Name.LocalName; break;
            }
            if (tipo == null) return;
            var chave = (tipo, NomeNormalizado(tipo, nome));
            // The plain values folder is read first and wins over qualified ones.
            if (!valores.ContainsKey(chave)) valores[chave] = e;
        }

        static void GuardarAtributo(XElement attr)
        {
            var nome = (string)attr.Attribute("name");
            if (!atributos.ContainsKey(nome) || attr.HasElements) atributos[nome] = attr;
        }

        static XElement Valor(int id, out string nome)
        {
            var tipo = Tipo(id);
            nome = Nome(id);
            if (tipo == null) return null;
            return Valores.TryGetValue((tipo, NomeNormalizado(tipo, nome)), out var e) ? e : null;
        }

        static string ValorBruto(int id)
        {
            var nome = Nome(id);
            if (nome != null && nome.StartsWith("android:"))
                return valoresDoSistema.TryGetValue(Tipo(id) + "/" + nome.Substring(8), out var v) ? v : null;
            var e = Valor(id, out _);
            return e?.Value.Trim();
        }

        static Exception NaoEncontrado(int id) =>
            new Android.Content.Res.Resources.NotFoundException($"Resource ID #0x{id:x}" + (Nome(id) is string n ? $" ({Tipo(id)}/{n})" : ""));

        /// <summary>The text of a string resource, with Android's escapes worked out.</summary>
        public static string Texto(int id)
        {
            var nome = Nome(id);
            if (nome != null && nome.StartsWith("android:"))
                return ValorBruto(id) ?? throw NaoEncontrado(id);
            var e = Valor(id, out _);
            if (e == null) throw NaoEncontrado(id);
            return TextoDoElemento(e);
        }

        static string TextoDoElemento(XElement e)
        {
            var bruto = string.Concat(e.Nodes().Select(n => n is XText t ? t.Value : n is XElement x ? x.Value : ""));
            var referencia = bruto.Trim();
            if (referencia.StartsWith("@string/") || referencia.StartsWith("@android:string/")) return Resolver(referencia);
            return DesfazerEscapes(bruto);
        }

        /// <summary>Android's string rules: whitespace collapses outside quotes, quotes are dropped, \n \t \' \" \@ \\ \uXXXX.</summary>
        static string DesfazerEscapes(string bruto)
        {
            var sb = new StringBuilder();
            var entreAspas = false;
            for (int i = 0; i < bruto.Length; i++)
            {
                var c = bruto[i];
                if (c == '\\' && i + 1 < bruto.Length)
                {
                    var d = bruto[++i];
                    switch (d)
                    {
                        case 'n': sb.Append('\n'); break;
                        case 't': sb.Append('\t'); break;
                        case 'u' when i + 4 < bruto.Length:
                            sb.Append((char)int.Parse(bruto.Substring(i + 1, 4), NumberStyles.HexNumber));
                            i += 4;
                            break;
                        default: sb.Append(d); break;
                    }
                }
                else if (c == '"') entreAspas = !entreAspas;
                else if (!entreAspas && char.IsWhiteSpace(c))
                {
                    if (sb.Length > 0 && sb[sb.Length - 1] != ' ' || sb.Length == 0) sb.Append(' ');
                }
                else sb.Append(c);
            }
            return entreAspas ? sb.ToString() : sb.ToString().Trim();
        }

        /// <summary>The colour (ARGB) of a color resource: a value, a reference, or the default of a colour selector file.</summary>
        public static int Cor(int id)
        {
            var bruto = ValorBruto(id);
            if (bruto != null) return CorDoTexto(Resolver(bruto));
            var xml = Tipo(id) == "color" ? Xml(id) : null;
            if (xml != null) return CoresDoSeletor(xml).Last().Cor;
            throw NaoEncontrado(id);
        }

        /// <summary>The items of a colour selector (res/color/x.xml): the states each needs and its colour.</summary>
        public static IReadOnlyList<(int[] Estados, int Cor)> CoresDoSeletor(XElement seletor)
        {
            var itens = new List<(int[], int)>();
            foreach (var item in seletor.Elements("item"))
            {
                var cor = CorDoTexto(Resolver((string)item.Attribute(XName.Get("color", NsAndroid))));
                var alfa = (string)item.Attribute(XName.Get("alpha", NsAndroid));
                if (alfa != null)
                    cor = (cor & 0x00FFFFFF) | ((int)Math.Round(((uint)cor >> 24) * float.Parse(Resolver(alfa), CultureInfo.InvariantCulture)) << 24);
                var estados = item.Attributes()
                    .Where(a => a.Name.NamespaceName == NsAndroid && a.Name.LocalName.StartsWith("state_"))
                    .Select(a => { var attrId = Id("attr", "android:" + a.Name.LocalName); return a.Value == "true" ? attrId : -attrId; })
                    .ToArray();
                itens.Add((estados, cor));
            }
            return itens;
        }

        /// <summary>Reads "#RGB", "#ARGB", "#RRGGBB" or "#AARRGGBB" into an ARGB int.</summary>
        public static int CorDoTexto(string texto)
        {
            if (string.IsNullOrEmpty(texto) || texto[0] != '#') throw new FormatException($"Cor inválida: '{texto}'");
            var hex = texto.Substring(1);
            if (hex.Length == 3 || hex.Length == 4) hex = string.Concat(hex.Select(c => new string(c, 2)));
            var valor = uint.Parse(hex, NumberStyles.HexNumber);
            if (hex.Length == 6) valor |= 0xFF000000;
            return unchecked((int)valor);
        }

        /// <summary>A dimension resource in pixels (dp and sp scaled by the screen density).</summary>
        public static float Dimensao(int id)
        {
            var bruto = ValorBruto(id) ?? throw NaoEncontrado(id);
            return DimensaoDoTexto(Resolver(bruto));
        }

        /// <summary>Reads "16dp", "14sp", "2px", "1in", "1mm", "12pt" (or a plain number of pixels) into pixels.</summary>
        public static float DimensaoDoTexto(string texto)
        {
            var m = Regex.Match(texto.Trim(), @"^(-?[\d.]+)\s*(dp|dip|sp|px|pt|in|mm)?$");
            if (!m.Success) throw new FormatException($"Dimensão inválida: '{texto}'");
            var numero = float.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture);
            switch (m.Groups[2].Value)
            {
                case "dp": case "dip": return numero * Densidade;
                case "sp": return numero * DensidadeDaFonte;
                // Android converts pt, in and mm with the screen's physical xdpi, where 1in equals
                // xdpi pixels. This stub uses Densidade * 160 in place of xdpi, so 1in at density
                // 2.75 is 440 px.
                case "pt": return numero * Densidade * 160f / 72f;
                case "in": return numero * Densidade * 160f;
                case "mm": return numero * Densidade * 160f / 25.4f;
                default: return numero;
            }
        }

        public static bool Booleano(int id)
        {
            var bruto = ValorBruto(id) ?? throw NaoEncontrado(id);
            return bool.Parse(Resolver(bruto));
        }

        public static int Inteiro(int id)
        {
            var bruto = ValorBruto(id) ?? throw NaoEncontrado(id);
            return int.Parse(Resolver(bruto), CultureInfo.InvariantCulture);
        }

        /// <summary>The items of a string-array, integer-array or array resource, references resolved.</summary>
        public static string[] Lista(int id)
        {
            var e = Valor(id, out _) ?? throw NaoEncontrado(id);
            return e.Elements("item").Select(i =>
            {
                var t = i.Value.Trim();
                return t.StartsWith("@") ? Resolver(t) : TextoDoElemento(i);
            }).ToArray();
        }

        /// <summary>
        /// Resolves a value as written in XML: "@string/x" -> its text, "@color/y" -> "#AARRGGBB", "@dimen/z", "@bool/b",
        /// "@integer/i" -> their value; other references ("@drawable/d", "@id/i", "?attr/a") and plain text as they are.
        /// </summary>
        public static string Resolver(string valor)
        {
            var r = LerReferencia(valor);
            if (r == null || valor[0] == '?') return valor;
            var id = Id(r.Value.Tipo, r.Value.Nome);
            if (id == 0) return valor;
            switch (r.Value.Tipo)
            {
                case "string": return Texto(id);
                case "color": return "#" + ((uint)Cor(id)).ToString("X8");
                case "dimen": case "bool": case "integer": case "fraction":
                    return Resolver(ValorBruto(id) ?? throw NaoEncontrado(id));
                default: return valor;
            }
        }

        /// <summary>The items of a style (its parents' first, the style's own overriding them), references left as written.</summary>
        public static IReadOnlyDictionary<string, string> ItensDoEstilo(int styleId)
        {
            var itens = new Dictionary<string, string>();
            JuntarEstilo(Nome(styleId), itens, 0);
            return itens;
        }

        static void JuntarEstilo(string nome, Dictionary<string, string> itens, int profundidade)
        {
            if (nome == null || profundidade > 20 || !Valores.TryGetValue(("style", NomeNormalizado("style", nome)), out var e)) return;
            var pai = (string)e.Attribute("parent");
            if (pai != null) pai = pai.StartsWith("@style/") ? pai.Substring(7) : pai.StartsWith("@android:style/") ? null : pai;
            else if (nome.Contains('.')) pai = nome.Substring(0, nome.LastIndexOf('.'));
            // Styles only the framework or a library defines (Theme.AppCompat...) are not in the app's values: skipped.
            if (!string.IsNullOrEmpty(pai)) JuntarEstilo(pai, itens, profundidade + 1);
            foreach (var item in e.Elements("item"))
            {
                var n = (string)item.Attribute("name");
                if (n == null) continue;
                itens[n.StartsWith("android:") ? n : n.Replace("app:", "")] = item.Value.Trim();
            }
        }

        /// <summary>The number an attribute's enum or flag names stand for ("gone" -> 2, "top|start" -> 0x30|...), or null.</summary>
        public static int? ValorDoAtributo(string nomeDoAtributo, string texto)
        {
            _ = Valores;
            XElement attr;
            lock (trava) atributos.TryGetValue(nomeDoAtributo, out attr);
            if (attr == null) return null;
            var opcoes = attr.Elements().Where(x => x.Name.LocalName == "enum" || x.Name.LocalName == "flag")
                .ToDictionary(x => (string)x.Attribute("name"), x => (string)x.Attribute("value"));
            int resultado = 0;
            foreach (var parte in texto.Split('|'))
            {
                if (!opcoes.TryGetValue(parte.Trim(), out var v)) return null;
                resultado |= v.StartsWith("0x") ? int.Parse(v.Substring(2), NumberStyles.HexNumber) : int.Parse(v, CultureInfo.InvariantCulture);
            }
            return resultado;
        }

        /// <summary>Formats like Java's String.format: %s %d %f %.2f %1$s %2$d %% %n.</summary>
        public static string FormatarJava(string formato, params object[] args)
        {
            int proximo = 0;
            return Regex.Replace(formato, @"%(?:(\d+)\$)?([-#+ 0,(]*)(\d+)?(?:\.(\d+))?([a-zA-Z%])", m =>
            {
                var conversao = m.Groups[5].Value;
                if (conversao == "%") return "%";
                if (conversao == "n") return "\n";
                var indice = m.Groups[1].Success ? int.Parse(m.Groups[1].Value) - 1 : proximo++;
                // An argument past the end of args becomes null. %s then prints "null", and %d
                // gives 0 through Convert.ToInt64, whereas Java's String.format throws
                // MissingFormatArgumentException.
                var arg = indice < args.Length ? args[indice] : null;
                if (arg is Java.Lang.Object j && !(arg is Java.Lang.Number)) arg = j.ToString();
                if (arg is Java.Lang.Number n) arg = n is Java.Lang.Integer || n is Java.Lang.Long ? (object)n.LongValue() : n.DoubleValue();
                // Of the flags, only ',', '-' and '0' take effect. '+', ' ', '(' and '#' are
                // matched but ignored, unlike Java, which prints a sign, a space, parentheses or a
                // radix prefix for them.
                var bandeiras = m.Groups[2].Value;
                var precisao = m.Groups[4].Success ? int.Parse(m.Groups[4].Value) : (int?)null;
                string texto;
                switch (char.ToLowerInvariant(conversao[0]))
                {
                    case 'd':
                        texto = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString(bandeiras.Contains(',') ? "N0" : "D", CultureInfo.CurrentCulture);
                        break;
                    case 'f':
                        texto = Convert.ToDouble(arg, CultureInfo.InvariantCulture).ToString((bandeiras.Contains(',') ? "N" : "F") + (precisao ?? 6), CultureInfo.CurrentCulture);
                        break;
                    case 'x':
                        // %x formats a 64-bit number, so an int of -1 prints ffffffffffffffff,
                        // where Java prints ffffffff for an Integer.
                        texto = Convert.ToInt64(arg, CultureInfo.InvariantCulture).ToString("x");
                        break;
                    case 'b':
                        texto = arg is bool b ? (b ? "true" : "false") : (arg != null ? "true" : "false");
                        break;
                    case 'c':
                        // %c prints the argument's text, so 65 gives "65", whereas Java prints the
                        // character for an integer code point, "A".
                        texto = Convert.ToString(arg, CultureInfo.CurrentCulture);
                        break;
                    // Conversions not listed, such as %e, %g, %o and %h, fall through to plain
                    // text here. Java formats them as scientific, general, octal or hash-code
                    // output.
                    default:
                        texto = arg == null ? "null" : Convert.ToString(arg, CultureInfo.CurrentCulture);
                        if (precisao.HasValue && texto.Length > precisao.Value) texto = texto.Substring(0, precisao.Value);
                        break;
                }
                if (char.IsUpper(conversao[0])) texto = texto.ToUpperInvariant();
                if (m.Groups[3].Success)
                {
                    var largura = int.Parse(m.Groups[3].Value);
                    texto = bandeiras.Contains('-') ? texto.PadRight(largura) : texto.PadLeft(largura, bandeiras.Contains('0') ? '0' : ' ');
                }
                return texto;
            });
        }
    }
}
