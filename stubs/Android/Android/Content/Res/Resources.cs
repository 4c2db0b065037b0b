// Stand-in for Android.Content.Res.Resources (Mono.Android): the app's resources (strings, colours, dimensions,
// drawables, layouts) read through Android.Host.Recursos, with the device's screen and configuration.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Host;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public partial class Resources : Java.Lang.Object
    {
        static Resources sistema;

        readonly Context contexto;

        /// <summary>The device's resources for a context (Android's ResourcesImpl); the context turns drawables into views' art.</summary>
        internal Resources(Context contexto)
        {
            this.contexto = contexto;
        }

        protected Resources(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        /// <summary>The framework's resources (android.R) with the device's screen.</summary>
        public static Resources System => sistema ??= new Resources((Context)null);

        public virtual DisplayMetrics DisplayMetrics { get; } = new DisplayMetrics();
        public virtual Configuration Configuration { get; } = new Configuration();

        public string GetString(int id) => Recursos.Texto(id);

        public string GetString(int id, params Java.Lang.Object[] formatArgs)
            => Recursos.FormatarJava(Recursos.Texto(id), formatArgs ?? new Java.Lang.Object[0]);

        public string GetText(int id) => Recursos.Texto(id);

        public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(Recursos.Texto(id));

        public string[] GetStringArray(int id) => Recursos.Lista(id);

        public int[] GetIntArray(int id) => Recursos.Lista(id).Select(int.Parse).ToArray();

        public virtual Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(Recursos.Cor(id));

        public virtual Android.Graphics.Color GetColor(int id, Theme theme) => new Android.Graphics.Color(Recursos.Cor(id));

        public ColorStateList GetColorStateList(int id) => ColorStateList.DoRecurso(id);

        public ColorStateList GetColorStateList(int id, Theme theme) => ColorStateList.DoRecurso(id);

        public float GetDimension(int id) => Recursos.Dimensao(id);

        public int GetDimensionPixelSize(int id)
        {
            var px = Recursos.Dimensao(id);
            var tamanho = (int)(px + 0.5f);
            return tamanho != 0 ? tamanho : px == 0 ? 0 : px > 0 ? 1 : -1;
        }

        public int GetDimensionPixelOffset(int id) => (int)Recursos.Dimensao(id);

        public bool GetBoolean(int id) => Recursos.Booleano(id);

        public int GetInteger(int id) => Recursos.Inteiro(id);

        public Drawable GetDrawable(int id) => GetDrawable(id, null);

        /// <summary>
        /// The theme argument is ignored, and the drawable is built for this object's context, or
        /// for the application when there is none; Android applies the given theme.
        /// </summary>
        public Drawable GetDrawable(int id, Theme theme)
        {
            if (Recursos.Tipo(id) == null) throw new NotFoundException($"Resource ID #0x{id:x}");
            return Drawable.DoRecurso(contexto ?? Dispositivo.Aplicacao, id);
        }

        public int GetIdentifier(string name, string defType, string defPackage)
        {
            // "tipo/nome" or "pacote:tipo/nome" in name override defType/defPackage, as on Android.
            var pacote = defPackage;
            var dois = name.IndexOf(':');
            if (dois >= 0) { pacote = name.Substring(0, dois); name = name.Substring(dois + 1); }
            var barra = name.IndexOf('/');
            if (barra >= 0) { defType = name.Substring(0, barra); name = name.Substring(barra + 1); }
            // Only the "android" package is told apart here. Any other package name, whether the
            // app's or not, is looked up among the app's own resources, where Android would search
            // that package.
            return Recursos.Id(defType, pacote == "android" ? "android:" + name : name);
        }

        public string GetResourceEntryName(int resid) => NomeOuErro(resid).Replace("android:", "");

        public string GetResourceTypeName(int resid) => Recursos.Tipo(resid) ?? throw new NotFoundException($"Unable to find resource ID #0x{resid:x}");

        public string GetResourcePackageName(int resid)
            => NomeOuErro(resid).StartsWith("android:") ? "android" : Dispositivo.NomeDoPacote;

        public string GetResourceName(int resid)
            => GetResourcePackageName(resid) + ":" + GetResourceTypeName(resid) + "/" + GetResourceEntryName(resid);

        string NomeOuErro(int resid) => Recursos.Nome(resid) ?? throw new NotFoundException($"Unable to find resource ID #0x{resid:x}");

        public Theme NewTheme() => new Theme(this);

        public TypedArray ObtainAttributes(IAttributeSet set, int[] attrs) => new TypedArray(this, attrs, set, null);

        public class NotFoundException : Android.Util.AndroidRuntimeException
        {
            public NotFoundException() { }
            public NotFoundException(string name) : base(name) { }
        }

        /// <summary>A theme: the items of the styles applied to it, read by attribute name.</summary>
        public sealed class Theme : Java.Lang.Object
        {
            readonly Resources resources;
            readonly Dictionary<string, string> itens = new Dictionary<string, string>();

            internal Theme(Resources resources) { this.resources = resources; }

            public Resources Resources => resources;

            /// <summary>The items of the styles applied so far ("colorPrimary" -> "@color/x").</summary>
            public IReadOnlyDictionary<string, string> Itens => itens;

            public void ApplyStyle(int resId, bool force)
            {
                foreach (var par in Recursos.ItensDoEstilo(resId))
                    if (force || !itens.ContainsKey(par.Key)) itens[par.Key] = par.Value;
            }

            public void SetTo(Theme other)
            {
                itens.Clear();
                foreach (var par in other.itens) itens[par.Key] = par.Value;
            }

            internal string Valor(int attrId)
            {
                var nome = Recursos.Nome(attrId);
                if (nome == null) return null;
                if (!itens.TryGetValue(nome, out var valor)) return null;
                // "?attr/other" points at another item of the theme.
                for (int i = 0; i < 10 && valor != null && valor.StartsWith("?"); i++)
                    itens.TryGetValue(valor.Substring(valor.IndexOf('/') + 1).Replace("?", ""), out valor);
                return valor;
            }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                var valor = Valor(resid);
                if (valor == null) return false;
                TypedArray.Preencher(outValue, valor, resolveRefs);
                return true;
            }

            public TypedArray ObtainStyledAttributes(int[] attrs) => new TypedArray(resources, attrs, null, this);

            public TypedArray ObtainStyledAttributes(int resId, int[] attrs)
            {
                var tema = new Theme(resources);
                tema.ApplyStyle(resId, true);
                return new TypedArray(resources, attrs, null, tema);
            }

            public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes)
            {
                // Order as on Android: the XML's attributes, its style="", the default style (attr or res), then the theme.
                var estilos = new List<IReadOnlyDictionary<string, string>>();
                if (set != null && set.StyleAttribute != 0) estilos.Add(Recursos.ItensDoEstilo(set.StyleAttribute));
                var estiloPadrao = defStyleAttr != 0 ? Recursos.Referencia(Valor(defStyleAttr)) : 0;
                if (estiloPadrao == 0) estiloPadrao = defStyleRes;
                if (estiloPadrao != 0) estilos.Add(Recursos.ItensDoEstilo(estiloPadrao));
                return new TypedArray(resources, attrs, set, this, estilos);
            }
        }
    }
}
