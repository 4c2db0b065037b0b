// Stand-in for Android.Views.MenuInflater (Mono.Android): reads a menu XML resource (via Android.Host.Recursos) into
// the menu's items: id, group, order, title, icon, visible, enabled, checkable, checked, showAsAction, action view,
// sub-menus.
using System;
using System.Linq;
using System.Xml.Linq;
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class MenuInflater : Java.Lang.Object
    {
        static readonly XNamespace Android_ = LayoutInflater.NamespaceAndroid;
        static readonly XNamespace App = LayoutInflater.NamespaceApp;
        readonly Context _context;

        public MenuInflater(Context context) { _context = context; }
        protected MenuInflater(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual void Inflate(int menuRes, IMenu menu)
        {
            var raiz = Android.Host.Recursos.Xml(menuRes);
            LerItens(raiz, menu, 0);
        }

        void LerItens(XElement pai, IMenu menu, int grupo)
        {
            foreach (var e in pai.Elements())
            {
                switch (e.Name.LocalName)
                {
                    // Only the id, visible and enabled attributes of a group are read. Android
                    // also reads checkableBehavior, so a single-choice group here gets no
                    // exclusive items.
                    case "group":
                        var idGrupo = Id(e);
                        LerItens(e, menu, idGrupo);
                        if (!Booleano(e, "visible", true)) menu.SetGroupVisible(idGrupo, false);
                        if (!Booleano(e, "enabled", true)) menu.SetGroupEnabled(idGrupo, false);
                        break;
                    case "item":
                        LerItem(e, menu, grupo);
                        break;
                }
            }
        }

        /// <summary>
        /// Android also reads onClick, titleCondensed, shortcuts and actionProviderClass on an
        /// item; this stub ignores them.
        /// </summary>
        void LerItem(XElement e, IMenu menu, int grupo)
        {
            var titulo = Texto(e, "title");
            var ordem = (int?)Inteiro(e, "orderInCategory") ?? 0;
            var subMenuXml = e.Element("menu");
            IMenuItem item;
            if (subMenuXml != null)
            {
                var sub = menu.AddSubMenu(grupo, Id(e), ordem, titulo?.ToCharSequence());
                LerItens(subMenuXml, sub, 0);
                item = sub.Item;
            }
            else
                item = menu.Add(grupo, Id(e), ordem, titulo?.ToCharSequence());

            var icone = Valor(e, "icon");
            if (!string.IsNullOrEmpty(icone) && icone.StartsWith("@"))
                item.SetIcon(Android.Graphics.Drawables.Drawable.DoRecurso(_context, Android.Host.Recursos.Id(TipoDe(icone), NomeDe(icone))));
            item.SetVisible(Booleano(e, "visible", true));
            item.SetEnabled(Booleano(e, "enabled", true));
            item.SetCheckable(Booleano(e, "checkable", false));
            item.SetChecked(Booleano(e, "checked", false));
            var mostrar = Valor(e, "showAsAction");
            if (!string.IsNullOrEmpty(mostrar)) item.SetShowAsAction(ComoAcao(mostrar));

            var classe = Valor(e, "actionViewClass");
            var layout = Valor(e, "actionLayout");
            if (!string.IsNullOrEmpty(classe))
                item.SetActionView(LayoutInflater.CriarView(classe, _context, new AtributosXml(_context, e)));
            else if (!string.IsNullOrEmpty(layout))
                item.SetActionView(Android.Host.Recursos.Id("layout", NomeDe(layout)));
        }

        static ShowAsAction ComoAcao(string valor)
        {
            ShowAsAction r = ShowAsAction.Never;
            foreach (var parte in valor.Split('|').Select(p => p.Trim()))
            {
                switch (parte)
                {
                    case "ifRoom": r |= ShowAsAction.IfRoom; break;
                    case "always": r |= ShowAsAction.Always; break;
                    case "withText": r |= ShowAsAction.WithText; break;
                    case "collapseActionView": r |= ShowAsAction.CollapseActionView; break;
                }
            }
            return r;
        }

        // android:x first, then app:x (menus write showAsAction/actionViewClass under app:), then no namespace.
        static string Valor(XElement e, string nome)
            => (string)e.Attribute(Android_ + nome) ?? (string)e.Attribute(App + nome) ?? (string)e.Attribute(nome);
        static string Texto(XElement e, string nome)
        {
            var v = Valor(e, nome);
            return v == null ? null : Android.Host.Recursos.Resolver(v);
        }
        static bool Booleano(XElement e, string nome, bool padrao)
        {
            var v = Valor(e, nome);
            return v == null ? padrao : bool.Parse(Android.Host.Recursos.Resolver(v));
        }
        static int? Inteiro(XElement e, string nome)
        {
            var v = Valor(e, nome);
            return v == null ? null : int.Parse(Android.Host.Recursos.Resolver(v));
        }
        static int Id(XElement e)
        {
            var v = Valor(e, "id");
            return string.IsNullOrEmpty(v) ? 0 : AtributosXml.IdDe(v);
        }
        static string TipoDe(string referencia) => referencia.TrimStart('@', '+').Split('/')[0];
        static string NomeDe(string referencia) => referencia.Split('/').Last();
    }
}
