// Stand-in for Android.Views.LayoutInflater (Mono.Android): builds the view tree of a layout XML resource (read via
// Android.Host.Recursos) by tag name, through each view's (Context, IAttributeSet) constructor, applying ids, layout
// params and the common attributes; handles <include>, <merge>, <requestFocus>, <view class=..> and hands <fragment> /
// FragmentContainerView to FragmentoDoLayout.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;
using Android.Util;

namespace Android.Views
{
    public class LayoutInflater : Java.Lang.Object
    {
        public const string NamespaceAndroid = "http://schemas.android.com/apk/res/android";
        public const string NamespaceApp = "http://schemas.android.com/apk/res-auto";
        public const string NamespaceTools = "http://schemas.android.com/tools";

        /// <summary>
        /// Hook set by AndroidX.Fragment: builds the view of a &lt;fragment android:name&gt; or FragmentContainerView
        /// (android:name / app:navGraph) inside the parent being inflated; its attributes come in the IAttributeSet.
        /// </summary>
        public static Func<Context, ViewGroup, IAttributeSet, View> FragmentoDoLayout { get; set; }

        public LayoutInflater(Context context) { Context = context; }
        protected LayoutInflater(LayoutInflater original, Context newContext) { Context = newContext; }
        protected LayoutInflater(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Context Context { get; }

        static readonly System.Runtime.CompilerServices.ConditionalWeakTable<Context, LayoutInflater> PorContexto
            = new System.Runtime.CompilerServices.ConditionalWeakTable<Context, LayoutInflater>();

        /// <summary>The context's inflater (one per context; Context.GetSystemService(LayoutInflaterService) returns it).</summary>
        public static LayoutInflater From(Context context)
        {
            if (context == null) throw new ArgumentNullException(nameof(context));
            return PorContexto.GetValue(context, c => new LayoutInflater(c));
        }
        public static LayoutInflater FromContext(Context context) => From(context);
        public virtual LayoutInflater CloneInContext(Context newContext) => new LayoutInflater(this, newContext);

        public View Inflate(int resource, ViewGroup root) => Inflate(resource, root, root != null);
        public View Inflate(int resource, ViewGroup root, bool attachToRoot)
        {
            var xml = Android.Host.Recursos.Xml(resource);
            // A missing layout gives an InflateException here; on Android, Resources.getLayout
            // throws Resources.NotFoundException for it instead.
            if (xml == null)
                throw new InflateException($"Binary XML file: resource {resource} ({Android.Host.Recursos.Nome(resource)}) not found");
            return Inflate(xml, root, attachToRoot);
        }

        /// <summary>Inflates an already-read layout element (the root of a layout file).</summary>
        public View Inflate(XElement raiz, ViewGroup root, bool attachToRoot)
        {
            if (raiz.Name.LocalName == "merge")
            {
                if (root == null || !attachToRoot)
                    throw new InflateException("<merge /> can be used only with a valid ViewGroup root and attachToRoot=true");
                InflarFilhos(raiz, root);
                return root;
            }

            var attrs = new AtributosXml(Context, raiz);
            var view = CriarDoElemento(raiz, root, attrs);
            if (root != null)
            {
                var lp = root.GenerateLayoutParams(attrs);
                // The view is attached to root before its children are inflated, so AddView sees a
                // still-empty view; Android's inflate builds the whole subtree first and only then
                // adds it to root.
                if (attachToRoot) root.AddView(view, lp);
                else view.LayoutParameters = lp;
            }
            if (view is ViewGroup grupo) InflarFilhos(raiz, grupo);
            view.TerminarInflacao();
            return root != null && attachToRoot ? root : view;
        }

        void InflarFilhos(XElement pai, ViewGroup grupo)
        {
            bool pedirFoco = false;
            foreach (var e in pai.Elements())
            {
                switch (e.Name.LocalName)
                {
                    case "requestFocus":
                        pedirFoco = true;
                        continue;
                    case "tag":
                        var chave = e.Attribute(XName.Get("id", NamespaceAndroid));
                        var valor = e.Attribute(XName.Get("value", NamespaceAndroid));
                        if (chave != null) grupo.SetTag(AtributosXml.IdDe(chave.Value), Android.Host.Recursos.Resolver(valor?.Value));
                        continue;
                    case "include":
                        Incluir(e, grupo);
                        continue;
                    case "merge":
                        throw new InflateException("<merge /> must be the root element");
                }

                var attrs = new AtributosXml(Context, e);
                var view = CriarDoElemento(e, grupo, attrs);
                if (view == null) continue;
                var lp = grupo.GenerateLayoutParams(attrs);
                if (view.Parent == null) grupo.AddView(view, lp);
                if (view is ViewGroup filhoGrupo) InflarFilhos(e, filhoGrupo);
                view.TerminarInflacao();
            }
            if (pedirFoco) grupo.RequestFocus();
        }

        // <include layout="@layout/x" android:id=.. android:layout_*=.. android:visibility=..>
        void Incluir(XElement e, ViewGroup grupo)
        {
            // Android reads only the un-namespaced layout attribute of an include, so
            // android:layout alone would fail there with the message below; this stub also accepts
            // android:layout.
            var layout = (string)e.Attribute("layout") ?? (string)e.Attribute(XName.Get("layout", NamespaceAndroid));
            if (string.IsNullOrEmpty(layout)) throw new InflateException("You must specify a layout in the include tag: <include layout=\"@layout/layoutID\" />");
            var xml = Android.Host.Recursos.Xml(Android.Host.Recursos.Id("layout", layout.Split('/').Last()));
            if (xml.Name.LocalName == "merge")
            {
                InflarFilhos(xml, grupo);
                return;
            }
            var attrsInclude = new AtributosXml(Context, e);
            var attrs = new AtributosXml(Context, xml);
            var view = CriarDoElemento(xml, grupo, attrs);
            ViewGroup.LayoutParams lp;
            try { lp = attrsInclude.GetAttributeValue(NamespaceAndroid, "layout_width") != null ? grupo.GenerateLayoutParams(attrsInclude) : grupo.GenerateLayoutParams(attrs); }
            catch (Exception) { lp = grupo.GenerateLayoutParams(attrs); }
            if (view is ViewGroup filhoGrupo) InflarFilhos(xml, filhoGrupo);
            var id = attrsInclude.GetAttributeValue(NamespaceAndroid, "id");
            if (!string.IsNullOrEmpty(id)) view.Id = AtributosXml.IdDe(id);
            var visibilidade = attrsInclude.GetAttributeValue(NamespaceAndroid, "visibility");
            if (!string.IsNullOrEmpty(visibilidade)) view.Visibility = Visibilidade(visibilidade);
            grupo.AddView(view, lp);
            view.TerminarInflacao();
        }

        View CriarDoElemento(XElement e, ViewGroup pai, AtributosXml attrs)
        {
            var nome = e.Name.LocalName;
            if (nome == "view") nome = (string)e.Attribute("class") ?? throw new InflateException("<view> needs a class attribute");
            if (nome == "fragment" || Tipo(nome) == FragmentContainerViewTipo && FragmentContainerViewTipo != null)
            {
                var fragmento = FragmentoDoLayout?.Invoke(Context, pai, attrs);
                if (fragmento != null)
                {
                    AplicarAtributos(fragmento, attrs);
                    return fragmento;
                }
                if (nome == "fragment") throw new InflateException("Binary XML file: Error inflating class fragment (no fragment hook)");
            }
            return CriarView(nome, Context, attrs);
        }

        static Type FragmentContainerViewTipo => Tipo("androidx.fragment.app.FragmentContainerView");

        /// <summary>Creates the view named by a layout tag through its (Context, IAttributeSet) ctor and applies the common attributes.</summary>
        public static View CriarView(string nome, Context context, AtributosXml attrs)
        {
            var tipo = Tipo(nome) ?? throw new InflateException($"Binary XML file: Error inflating class {nome}");
            View view;
            try
            {
                var ctor = tipo.GetConstructor(new[] { typeof(Context), typeof(IAttributeSet) });
                // Android's inflater uses only the (Context, AttributeSet) constructor and throws
                // an InflateException when a view lacks it; this stub falls back to a (Context)
                // constructor, which never sees the attributes beyond those AplicarAtributos sets.
                view = ctor != null
                    ? (View)ctor.Invoke(new object[] { context, attrs })
                    : (View)Activator.CreateInstance(tipo, context);
            }
            catch (TargetInvocationException ex)
            {
                throw new InflateException($"Binary XML file: Error inflating class {nome}", ex.InnerException);
            }
            AplicarAtributos(view, attrs);
            return view;
        }

        static readonly ConcurrentDictionary<string, Type> Tipos = new ConcurrentDictionary<string, Type>();
        static readonly string[] Prefixos = { "Android.Widget.", "Android.Webkit.", "Android.Views.", "Android.App." };

        /// <summary>
        /// Tag -> C# type: short framework names in Android.Widget / Webkit / Views / App; dotted Java names by a
        /// case-insensitive full-name search over loaded assemblies (androidx.x.Y -> AndroidX.X.Y, com.google.android.x.Y ->
        /// Google.Android.X.Y, Outer$Inner -> Outer+Inner, the app's views by their C# full name in any case).
        /// </summary>
        public static Type Tipo(string nome)
        {
            return Tipos.GetOrAdd(nome, n =>
            {
                var candidatos = new List<string>();
                if (!n.Contains('.')) candidatos.AddRange(Prefixos.Select(p => p + n));
                else
                {
                    var cs = n.Replace('$', '+');
                    candidatos.Add(cs);
                    var primeiro = cs.Split('.')[0];
                    if (primeiro == "com" || primeiro == "org" || primeiro == "net" || primeiro == "io")
                        candidatos.Add(cs.Substring(primeiro.Length + 1));
                }
                var assemblies = AppDomain.CurrentDomain.GetAssemblies();
                foreach (var c in candidatos)
                    foreach (var a in assemblies)
                    {
                        Type t;
                        try { t = a.GetType(c, false, true); }
                        catch (Exception) { continue; }
                        if (t != null && typeof(View).IsAssignableFrom(t) && !t.IsAbstract) return t;
                    }
                return null;
            });
        }

        // Common attributes: id, visibility, enabled, clickable, focusable, selected, alpha, tag, padding, minimum size,
        // background, content description; then the widget ones by property name (text, hint, checked, orientation,
        // gravity, inputType, textSize, max, progress...) and src and tint on image views.
        static void AplicarAtributos(View view, AtributosXml attrs)
        {
            // On Android each view reads its own attributes, style and theme included, in its
            // constructor through obtainStyledAttributes; here only the names listed below are set
            // after construction, theme references (?attr) are skipped and this method does not
            // apply style=.
            foreach (var (nome, bruto) in attrs.Pares(NamespaceAndroid).Concat(attrs.Pares(NamespaceApp)))
            {
                if (bruto.StartsWith("?") || nome.StartsWith("layout_")) continue;
                var valor = Android.Host.Recursos.Resolver(bruto);
                switch (nome)
                {
                    case "id": view.Id = AtributosXml.IdDe(bruto); break;
                    case "visibility": view.Visibility = Visibilidade(valor); break;
                    case "enabled": view.Enabled = bool.Parse(valor); break;
                    case "clickable": view.Clickable = bool.Parse(valor); break;
                    case "longClickable": view.LongClickable = bool.Parse(valor); break;
                    // focusable="auto" becomes plain true here, while Android keeps it as
                    // FOCUSABLE_AUTO.
                    case "focusable": view.Focusable = valor != "false"; break;
                    case "focusableInTouchMode": view.FocusableInTouchMode = bool.Parse(valor); if (view.FocusableInTouchMode) view.Focusable = true; break;
                    case "selected": view.Selected = bool.Parse(valor); break;
                    case "alpha": view.Alpha = float.Parse(valor, System.Globalization.CultureInfo.InvariantCulture); break;
                    case "tag": view.Tag = valor; break;
                    case "contentDescription": view.ContentDescription = valor; break;
                    case "minHeight": view.SetMinimumHeight(Px(view.Context, valor)); break;
                    case "minWidth": view.SetMinimumWidth(Px(view.Context, valor)); break;
                    // On Android, android:padding overrides paddingLeft/Top/Right/Bottom whatever
                    // their order; here attributes apply in XML order, so a later side padding
                    // replaces one side of an earlier padding and a later padding replaces all
                    // sides.
                    case "padding":
                        var p = Px(view.Context, valor);
                        view.SetPadding(p, p, p, p);
                        break;
                    // paddingStart and paddingEnd are taken as left and right here; Android
                    // resolves them by layout direction, swapping them in right-to-left layouts.
                    case "paddingLeft": case "paddingStart": view.SetPadding(Px(view.Context, valor), view.PaddingTop, view.PaddingRight, view.PaddingBottom); break;
                    case "paddingTop": view.SetPadding(view.PaddingLeft, Px(view.Context, valor), view.PaddingRight, view.PaddingBottom); break;
                    case "paddingRight": case "paddingEnd": view.SetPadding(view.PaddingLeft, view.PaddingTop, Px(view.Context, valor), view.PaddingBottom); break;
                    case "paddingBottom": view.SetPadding(view.PaddingLeft, view.PaddingTop, view.PaddingRight, Px(view.Context, valor)); break;
                    case "background":
                        if (bruto.StartsWith("#")) view.SetBackgroundColor(Android.Graphics.Color.ParseColor(bruto));
                        else if (bruto.StartsWith("@")) view.SetBackgroundResource(AtributosXml.IdDe(bruto));
                        break;
                    case "src": case "srcCompat":
                        if (bruto.StartsWith("@")) Chamar(view, "SetImageResource", AtributosXml.IdDe(bruto));
                        break;
                    case "tint":
                        if (view is Android.Widget.ImageView imagem) imagem.ImageTintList = Android.Content.Res.ColorStateList.ValueOf(Android.Graphics.Color.ParseColor(valor));
                        break;
                    case "inputType": Definir(view, "InputType", Android.Text.InputTypesXml.DeXml(valor)); break;
                    case "text": case "hint": case "checked": case "orientation": case "gravity": case "textSize":
                    case "max": case "progress": case "indeterminate": case "title": case "subtitle": case "singleLine":
                    case "maxLines": case "lines": case "textAllCaps": case "counterMaxLength": case "helperText": case "placeholderText":
                        DefinirPorNome(view, nome, valor);
                        break;
                }
            }
        }

        static int Px(Context c, string valor) => (int)Math.Round(AtributosXml.Dimensao(c, valor));

        internal static ViewStates Visibilidade(string valor) => valor switch
        {
            "invisible" => ViewStates.Invisible,
            "gone" => ViewStates.Gone,
            _ => ViewStates.Visible
        };

        static void Chamar(View view, string metodo, int valor)
            => view.GetType().GetMethod(metodo, new[] { typeof(int) })?.Invoke(view, new object[] { valor });

        static void Definir(View view, string propriedade, object valor)
        {
            var p = view.GetType().GetProperty(propriedade, BindingFlags.Public | BindingFlags.Instance);
            if (p != null && p.CanWrite && p.PropertyType.IsInstanceOfType(valor)) p.SetValue(view, valor);
        }

        // Sets the property named like the attribute (text -> Text, checked -> Checked, maxLines -> SetMaxLines(int)...),
        // converting the XML value to the property's type.
        static void DefinirPorNome(View view, string atributo, string valor)
        {
            var nome = char.ToUpperInvariant(atributo[0]) + atributo.Substring(1);
            var tipo = view.GetType();
            PropertyInfo prop = null;
            try { prop = tipo.GetProperty(nome, BindingFlags.Public | BindingFlags.Instance); }
            catch (AmbiguousMatchException) { prop = tipo.GetProperties().First(p => p.Name == nome && p.CanWrite); }
            if (prop != null && prop.CanWrite && Converter(view.Context, valor, prop.PropertyType, out var v)) { prop.SetValue(view, v); return; }
            foreach (var m in tipo.GetMethods(BindingFlags.Public | BindingFlags.Instance).Where(m => m.Name == "Set" + nome && m.GetParameters().Length == 1))
                if (Converter(view.Context, valor, m.GetParameters()[0].ParameterType, out var arg)) { m.Invoke(view, new[] { arg }); return; }
        }

        static bool Converter(Context c, string valor, Type tipo, out object resultado)
        {
            resultado = null;
            var ci = System.Globalization.CultureInfo.InvariantCulture;
            if (tipo == typeof(string)) resultado = valor;
            else if (tipo == typeof(bool) && bool.TryParse(valor, out var b)) resultado = b;
            else if (tipo == typeof(int) && int.TryParse(valor, System.Globalization.NumberStyles.Integer, ci, out var i)) resultado = i;
            else if (tipo == typeof(float) && valor.Length > 0 && (char.IsDigit(valor[0]) || valor[0] == '-' || valor[0] == '.'))
                resultado = AtributosXml.Dimensao(c, valor, escala: false);
            else if (tipo == typeof(Java.Lang.ICharSequence)) resultado = new Java.Lang.String(valor);
            else if (tipo.IsEnum) resultado = Enumeracao(tipo, valor);
            return resultado != null;
        }

        // "center_horizontal|top" -> GravityFlags.CenterHorizontal | GravityFlags.Top; "vertical" -> Orientation.Vertical
        internal static object Enumeracao(Type tipo, string valor)
        {
            long total = 0;
            foreach (var parte in valor.Split('|'))
            {
                var nome = string.Concat(parte.Trim().Split('_').Select(s => s.Length == 0 ? s : char.ToUpperInvariant(s[0]) + s.Substring(1)));
                if (!Enum.TryParse(tipo, nome, true, out var v)) return null;
                total |= Convert.ToInt64(v);
            }
            return Enum.ToObject(tipo, total);
        }
    }

    public class InflateException : Java.Lang.RuntimeException
    {
        public InflateException() { }
        public InflateException(string message) : base(message) { }
        public InflateException(string message, Exception cause) : base(message, cause == null ? null : Java.Lang.Throwable.FromException(cause)) { }
    }
}
