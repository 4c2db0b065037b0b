// Part of the device stand-in: the screen as text (the activity or the dialog on top, its visible views with id, type,
// text and state, list items, menus and the action views they expanded; new toasts/notifications/intents), and finding
// what a command names on it (by id, by text, by place under a parent, inside a list row).
using Android.App;
using Android.Host;
using Android.Views;
using Android.Widget;
using AndroidX.RecyclerView.Widget;
using Google.Android.Material.Tabs;
using Google.Android.Material.TextField;
using SearchView = AndroidX.AppCompat.Widget.SearchView;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

namespace Aparelho
{
    sealed class Tela
    {
        List<string> anterior = new List<string>();
        int linhasVistas;

        /// <summary>Prints the lines shown since last time, then the screen: all of it, or what changed when it is the same screen.</summary>
        public void Mostrar(bool completa)
        {
            var novas = Dispositivo.Linhas;
            for (; linhasVistas < novas.Count; linhasVistas++) Console.WriteLine("» " + novas[linhasVistas]);
            var atual = Desenhar();
            if (completa || anterior.Count == 0 || atual[0] != anterior[0])
                foreach (var l in atual) Console.WriteLine(l);
            else
            {
                var mudancas = Diferencas(anterior, atual);
                if (mudancas.Count == 0) Console.WriteLine("(tela sem mudanças)");
                foreach (var l in mudancas) Console.WriteLine(l);
            }
            anterior = atual;
        }

        #region Drawing

        /// <summary>The screen and the count of lines shown, to tell whether anything changed.</summary>
        public string Retrato() => Dispositivo.Linhas.Count + "\n" + string.Join("\n", Desenhar());

        List<string> Desenhar()
        {
            var linhas = new List<string>();
            var atividade = Dispositivo.AtividadeAtual;
            var dialogo = Dispositivo.DialogoAtual;
            var cabecalho = atividade == null ? "== (nenhuma tela do aplicativo aberta) =="
                : $"== {atividade.GetType().Name}" + (string.IsNullOrEmpty(atividade.Title) ? "" : $" \"{Curto(atividade.Title)}\"") + " ==";
            if (dialogo != null)
            {
                linhas.Add(cabecalho.Replace(" ==", "") + $" > diálogo {Descrever(dialogo)} ==");
                switch (dialogo)
                {
                    case Dialog d: Arvore(d.Window.DecorView, 1, linhas); break;
                    case PopupWindow p when p.ContentView != null: Arvore(p.ContentView, 1, linhas); break;
                    case AndroidX.AppCompat.Widget.PopupMenu p: linhas.Add("  menu: " + Itens(p.Menu)); break;
                }
                return linhas;
            }
            linhas.Add(cabecalho);
            if (atividade == null) return linhas;
            if (atividade.MenuDeOpcoes is IMenu opcoes && Visiveis(opcoes).Any()) linhas.Add("  menu: " + Itens(opcoes));
            // An expanded action view (a SearchView opened from its menu item) sits in the toolbar, named by its item.
            foreach (var (item, vista) in AcoesExpandidas()) Arvore(vista, 2, linhas, Recursos.Nome(item.ItemId));
            Arvore(atividade.Window.DecorView, 1, linhas);
            return linhas;
        }

        static string Descrever(object dialogo)
        {
            var titulo = (dialogo as Dialog)?.Titulo;
            return dialogo.GetType().Name + (titulo != null ? $" \"{Curto(titulo)}\"" : "");
        }

        /// <summary>Adds the visible views of a tree: those with an id or a text get a line; lists show their items.</summary>
        void Arvore(View v, int nivel, List<string> linhas, string nome = null)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var recuo = new string(' ', nivel * 2);
            var linha = Linha(v, nome);
            // A view without an id that takes a click: the path to tap it by (its place under the nearest parent with an id).
            if (v.Id == View.NoId && nome == null && v.HasOnClickListeners && Caminho(v) is string caminho)
                linha = (linha ?? $"- {v.GetType().Name}") + $" (tocar {caminho})";
            if (linha != null) linhas.Add(recuo + linha);
            var filhos = linha != null ? nivel + 1 : nivel;

            switch (v)
            {
                case AbsSpinner _:
                case TabLayout _:
                    return;   // their items are on their line
                case Android.Webkit.WebView web:
                {
                    // The page loaded: its text, then its links numbered for 'link <n>'.
                    var recuoDaPagina = new string(' ', filhos * 2);
                    foreach (var l in web.Texto.Split('\n', StringSplitOptions.RemoveEmptyEntries)) linhas.Add(recuoDaPagina + "| " + l);
                    var links = web.Links;
                    for (int i = 0; i < links.Count; i++) linhas.Add(recuoDaPagina + $"link #{i} \"{Curto(links[i].Texto)}\" -> {links[i].Url}");
                    return;
                }
                case AutoCompleteTextView sugestoes when sugestoes.IsPopupShowing && sugestoes.ListaSuspensa != null:
                    Arvore(sugestoes.ListaSuspensa, filhos, linhas);   // its drop-down list, under it
                    return;
                case AdapterView _:
                case RecyclerView _:
                {
                    var grupo = (ViewGroup)v;
                    var vazio = true;
                    for (int i = 0; i < grupo.ChildCount; i++)
                    {
                        var item = grupo.GetChildAt(i);
                        if (item.Visibility != ViewStates.Visible) continue;
                        var posicao = v is RecyclerView rv ? rv.GetChildAdapterPosition(item) : i;
                        var partes = new List<string>();
                        Achatar(item, partes);
                        linhas.Add(new string(' ', filhos * 2) + $"#{(posicao >= 0 ? posicao : i)} " + string.Join(" | ", partes));
                        vazio = false;
                    }
                    if (vazio) linhas.Add(new string(' ', filhos * 2) + "(lista vazia)");
                    return;
                }
            }
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++) Arvore(g.GetChildAt(i), filhos, linhas);
        }

        /// <summary>"id/k/..." for a view under a parent with an id (k: place among the visible children), or null.</summary>
        static string Caminho(View v)
        {
            var passos = new List<int>();
            for (; v.Parent is ViewGroup pai; v = pai)
            {
                passos.Insert(0, Enumerable.Range(0, pai.ChildCount).Select(pai.GetChildAt)
                    .Where(f => f.Visibility == ViewStates.Visible).ToList().IndexOf(v));
                if (pai.Id != View.NoId && Recursos.Nome(pai.Id) is string nome && nome != "android:content")
                    return nome + string.Concat(passos.Select(k => "/" + k));
            }
            return null;
        }

        /// <summary>A list item on one line: the lines of its visible views, joined.</summary>
        void Achatar(View v, List<string> partes)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            var linha = Linha(v);
            if (linha != null) partes.Add(linha);
            if (v is ViewGroup g && !(v is AbsSpinner))
                for (int i = 0; i < g.ChildCount; i++) Achatar(g.GetChildAt(i), partes);
        }

        /// <summary>"id Type "text" (dica: ..) (erro: ..) [state]", or null for a view with no id and nothing to read.</summary>
        static string Linha(View v, string nomeDado = null)
        {
            var nome = v.Id != View.NoId ? Recursos.Nome(v.Id) : nomeDado;
            var partes = new List<string>();
            string texto = null;
            switch (v)
            {
                case Toolbar barra:
                    texto = barra.Title;
                    if (barra.Subtitle != null) partes.Add($"\"{Curto(barra.Subtitle)}\"");
                    if (barra.NavigationIcon != null) partes.Add("(navegação)");
                    break;
                case TextInputLayout campo:
                    if (campo.Hint != null) partes.Add($"(dica: {Curto(campo.Hint)})");
                    if (!string.IsNullOrEmpty(campo.Error)) partes.Add($"(erro: {Curto(campo.Error)})");
                    break;
                case TextView t:
                    texto = t.Text;
                    if (!string.IsNullOrEmpty(t.Hint)) partes.Add($"(dica: {Curto(t.Hint)})");
                    if (!string.IsNullOrEmpty(t.Error)) partes.Add($"(erro: {Curto(t.Error)})");
                    break;
                case SearchView busca:
                    texto = busca.Query;
                    if (!string.IsNullOrEmpty(busca.QueryHint)) partes.Add($"(dica: {Curto(busca.QueryHint)})");
                    break;
                case Android.Webkit.WebView web:
                    if (web.Url != null) partes.Add($"<{web.Url}>");
                    break;
                case DatePicker data:
                    texto = data.DateTime.ToString("yyyy-MM-dd");
                    break;
                case TimePicker hora:
                    texto = $"{hora.Hour:00}:{hora.Minute:00}";
                    break;
                case AbsSpinner spinner:
                    partes.Add("[" + string.Join(" | ", Enumerable.Range(0, spinner.ChildCount)
                        .Select(i => (i == spinner.SelectedItemPosition ? "*" : "") + $"{i} \"{Curto(TextoDe(spinner.GetChildAt(i)))}\"")) + "]");
                    break;
                case TabLayout abas:
                    partes.Add("[" + string.Join(" | ", Enumerable.Range(0, abas.TabCount)
                        .Select(i => (i == abas.SelectedTabPosition ? "*" : "") + $"{i} \"{Curto(abas.GetTabAt(i).Text)}\"")) + "]");
                    break;
                case AndroidX.ViewPager.Widget.ViewPager pager:
                    partes.Add($"(página {pager.CurrentItem})");
                    break;
                case AndroidX.ViewPager2.Widget.ViewPager2 pager2:
                    partes.Add($"(página {pager2.CurrentItem})");
                    break;
            }

            // Views that hold a menu of their own (NavigationView, BottomNavigationView, a toolbar not acting as action bar).
            if (MenuDe(v) is IMenu menu && Visiveis(menu).Any()
                && !ReferenceEquals(menu, Dispositivo.AtividadeAtual?.MenuDeOpcoes))
                partes.Add("menu: " + Itens(menu));
            if (nome == "android:content") nome = null;   // the window's own frame
            if (nome == null && string.IsNullOrEmpty(texto) && partes.Count == 0) return null;

            var estado = new List<string>();
            if (!v.Enabled) estado.Add("desabilitado");
            if (v is CompoundButton c) estado.Add(c.Checked ? "marcado" : "desmarcado");
            else if (v is CheckedTextView ct && ct.Checked) estado.Add("marcado");
            if (v.Selected) estado.Add("selecionado");
            if (v.IsFocused) estado.Add("focado");

            var sb = new System.Text.StringBuilder();
            sb.Append(nome ?? "-").Append(' ').Append(v.GetType().Name);
            if (texto != null && (texto.Length > 0 || v is EditText || v is SearchView)) sb.Append($" \"{Curto(texto)}\"");
            foreach (var p in partes) sb.Append(' ').Append(p);
            if (estado.Count > 0) sb.Append(" [").Append(string.Join(", ", estado)).Append(']');
            return sb.ToString();
        }

        /// <summary>The menu a view holds (NavigationView, BottomNavigationView, Toolbar: their Menu property), or null.</summary>
        static IMenu MenuDe(View v)
            => v.GetType().GetProperties().FirstOrDefault(p => p.Name == "Menu" && typeof(IMenu).IsAssignableFrom(p.PropertyType)
                && p.GetIndexParameters().Length == 0)?.GetValue(v) as IMenu;

        static string TextoDe(View v)
        {
            if (v is TextView t) return t.Text;
            if (v is ViewGroup g)
                return string.Join(" ", Enumerable.Range(0, g.ChildCount).Select(i => TextoDe(g.GetChildAt(i))).Where(s => !string.IsNullOrEmpty(s)));
            return "";
        }

        static IEnumerable<IMenuItem> Visiveis(IMenu menu)
            => Enumerable.Range(0, menu.Size()).Select(menu.GetItem).Where(i => i.IsVisible);

        /// <summary>The visible items of a menu as "id "Title"", submenus in parentheses.</summary>
        static string Itens(IMenu menu)
            => string.Join(" | ", Visiveis(menu).Select(i =>
            {
                var s = (i.ItemId != 0 ? Recursos.Nome(i.ItemId) ?? i.ItemId.ToString() : "-") + $" \"{Curto(i.TitleFormatted?.ToString())}\"";
                if (!i.IsEnabled) s += " [desabilitado]";
                if (i.IsCheckable && i.IsChecked) s += " [marcado]";
                if (i.HasSubMenu) s += " (" + Itens(i.SubMenu) + ")";
                return s;
            }));

        static string Curto(string s)
        {
            if (s == null) return "";
            s = s.Replace("\r", "").Replace("\n", "\\n");
            return s.Length > 160 ? s.Substring(0, 157) + "..." : s;
        }

        /// <summary>The lines taken out (-) and put in (+) between two screens (longest common subsequence).</summary>
        static List<string> Diferencas(List<string> a, List<string> b)
        {
            var c = new int[a.Count + 1, b.Count + 1];
            for (int i = a.Count - 1; i >= 0; i--)
                for (int j = b.Count - 1; j >= 0; j--)
                    c[i, j] = a[i] == b[j] ? c[i + 1, j + 1] + 1 : Math.Max(c[i + 1, j], c[i, j + 1]);
            var saida = new List<string>();
            int x = 0, y = 0;
            while (x < a.Count || y < b.Count)
            {
                if (x < a.Count && y < b.Count && a[x] == b[y]) { x++; y++; }
                else if (x < a.Count && (y == b.Count || c[x + 1, y] >= c[x, y + 1])) saida.Add("-" + a[x++]);
                else saida.Add("+" + b[y++]);
            }
            return saida;
        }

        #endregion

        #region Finding

        /// <summary>The root the user can touch: the dialog on top, else the current activity's window.</summary>
        static View Raiz()
        {
            switch (Dispositivo.DialogoAtual)
            {
                case Dialog d: return d.Window.DecorView;
                case PopupWindow p: return p.ContentView;
                case null: return Dispositivo.AtividadeAtual?.Window.DecorView ?? throw new ErroDeComando("não há tela aberta");
                default: return null;
            }
        }

        static int IdDe(string nome)
        {
            var id = Recursos.Id("id", nome);
            return id != 0 ? id : throw new ErroDeComando($"não há id '{nome}' no aplicativo");
        }

        /// <summary>The action views expanded from their menu items (options menu, the visible views' menus), with the items.</summary>
        public IEnumerable<(IMenuItem Item, View Vista)> AcoesExpandidas()
        {
            if (Dispositivo.DialogoAtual != null || Dispositivo.AtividadeAtual == null) yield break;
            var menus = new List<IMenu>();
            if (Dispositivo.AtividadeAtual.MenuDeOpcoes is IMenu opcoes) menus.Add(opcoes);
            JuntarMenus(Raiz(), menus);
            foreach (var menu in menus)
                foreach (var item in Visiveis(menu))
                    if (item.IsActionViewExpanded && item.ActionView != null) yield return (item, item.ActionView);
        }

        /// <summary>
        /// The view a command names (from 0, in tree order, visible views only): <c>id</c> or <c>"texto"</c> (a view showing
        /// that text, any case), the n-th of them or the [n]-th given after it, then each <c>/k</c> its k-th visible child.
        /// Looked for in <paramref name="dentro"/> (a list row), else on the dialog on top or the activity and its expanded
        /// action views (named by their menu item's id).
        /// </summary>
        public View Achar(string alvo, int n, View dentro = null)
        {
            var achadas = new List<View>();
            var raizes = dentro != null ? new List<View> { dentro } : new List<View> { Raiz() };
            string resto, nome;
            if (alvo.StartsWith("\""))
            {
                var fim = alvo.IndexOf('"', 1);
                if (fim < 0) throw new ErroDeComando("falta a aspa que fecha o texto");
                nome = alvo.Substring(0, fim + 1);
                resto = alvo.Substring(fim + 1);
                foreach (var r in raizes) JuntarPorTexto(r, alvo.Substring(1, fim - 1), achadas, false);
            }
            else
            {
                var fim = alvo.IndexOfAny(new[] { '[', '/' });
                nome = fim < 0 ? alvo : alvo.Substring(0, fim);
                resto = fim < 0 ? "" : alvo.Substring(fim);
                var id = IdDe(nome);
                if (dentro == null)
                    foreach (var (item, vista) in AcoesExpandidas())
                    {
                        if (item.ItemId == id) achadas.Add(vista);
                        Juntar(vista, id, achadas);
                    }
                foreach (var r in raizes) Juntar(r, id, achadas);
            }
            var indice = System.Text.RegularExpressions.Regex.Match(resto, @"^\[(\d+)\]");
            if (indice.Success)
            {
                n = int.Parse(indice.Groups[1].Value);
                resto = resto.Substring(indice.Length);
            }
            if (achadas.Count == 0) throw new ErroDeComando($"{nome} não está visível " + (dentro != null ? "no item" : "nesta tela"));
            if (n >= achadas.Count) throw new ErroDeComando($"há {achadas.Count} views {nome} visíveis");
            var v = achadas[n];
            var lidos = 0;
            foreach (System.Text.RegularExpressions.Match passo in System.Text.RegularExpressions.Regex.Matches(resto, @"\G/(\d+)"))
            {
                var k = int.Parse(passo.Groups[1].Value);
                var filhos = v is ViewGroup g ? Enumerable.Range(0, g.ChildCount).Select(g.GetChildAt).Where(f => f.Visibility == ViewStates.Visible).ToList() : new List<View>();
                if (k >= filhos.Count) throw new ErroDeComando($"{alvo}: a view tem {filhos.Count} filhas visíveis");
                v = filhos[k];
                lidos += passo.Length;
            }
            resto = resto.Substring(lidos);
            if (resto.Length > 0) throw new ErroDeComando($"não entendi '{resto}' em '{alvo}' (esperava [n] ou /k)");
            return v;
        }

        static void Juntar(View v, int id, List<View> achadas)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (v.Id == id) achadas.Add(v);
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++) Juntar(g.GetChildAt(i), id, achadas);
        }

        /// <summary>A button of the dialog on top: positivo/negativo/neutro (android:button1/2/3), else the one with that text.</summary>
        public View AcharBotao(string qual)
        {
            if (Dispositivo.DialogoAtual == null) throw new ErroDeComando("não há diálogo aberto");
            var raiz = Raiz() ?? throw new ErroDeComando("o diálogo aberto não tem botões");
            int id;
            switch (qual.ToLowerInvariant())
            {
                case "positivo": id = Android.Resource.Id.Button1; break;
                case "negativo": id = Android.Resource.Id.Button2; break;
                case "neutro": id = Android.Resource.Id.Button3; break;
                default: id = 0; break;
            }
            var achadas = new List<View>();
            if (id != 0) Juntar(raiz, id, achadas);
            else JuntarPorTexto(raiz, qual, achadas, true);
            return achadas.FirstOrDefault(v => v.Enabled) ?? achadas.FirstOrDefault()
                ?? throw new ErroDeComando($"o diálogo não tem o botão '{qual}'");
        }

        static void JuntarPorTexto(View v, string texto, List<View> achadas, bool soBotoes)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (v is TextView t && (!soBotoes || v is Button)
                && string.Equals(t.Text?.Trim(), texto.Trim(), StringComparison.OrdinalIgnoreCase)) achadas.Add(v);
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++) JuntarPorTexto(g.GetChildAt(i), texto, achadas, soBotoes);
        }

        /// <summary>
        /// A menu item by id name or title: in the popup menu on top, else in the menus of the visible views (toolbar,
        /// navigation drawer, bottom navigation), else in the activity's options menu.
        /// </summary>
        public (IMenu Menu, IMenuItem Item) AcharItemDeMenu(string qual)
        {
            var menus = new List<IMenu>();
            var dialogo = Dispositivo.DialogoAtual;
            if (dialogo is AndroidX.AppCompat.Widget.PopupMenu popup) menus.Add(popup.Menu);
            else
            {
                JuntarMenus(Raiz(), menus);
                if (dialogo == null && Dispositivo.AtividadeAtual?.MenuDeOpcoes is IMenu opcoes) menus.Add(opcoes);
            }
            var id = Recursos.Id("id", qual);
            foreach (var menu in menus)
                if (AcharNoMenu(menu, i => id != 0 ? i.ItemId == id
                        : string.Equals(i.TitleFormatted?.ToString()?.Trim(), qual, StringComparison.OrdinalIgnoreCase)) is var achado && achado.Item != null)
                    return achado;
            throw new ErroDeComando($"não há item de menu '{qual}' nesta tela");
        }

        static (IMenu Menu, IMenuItem Item) AcharNoMenu(IMenu menu, Func<IMenuItem, bool> condicao)
        {
            foreach (var item in Visiveis(menu))
            {
                if (condicao(item)) return (menu, item);
                if (item.HasSubMenu && AcharNoMenu(item.SubMenu, condicao) is var sub && sub.Item != null) return sub;
            }
            return (null, null);
        }

        static void JuntarMenus(View v, List<IMenu> menus)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (MenuDe(v) is IMenu menu && !menus.Contains(menu)) menus.Add(menu);
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++) JuntarMenus(g.GetChildAt(i), menus);
        }

        /// <summary>The action bar's up button: the visible toolbar's navigation click, else Home to the activity's options.</summary>
        public Action Subir()
        {
            var barras = new List<View>();
            JuntarToolbar(Raiz(), barras);
            if (barras.FirstOrDefault() is Toolbar barra) return barra.PerformNavigationClick;
            var atividade = Dispositivo.AtividadeAtual ?? throw new ErroDeComando("não há tela aberta");
            return () =>
            {
                var home = new MenuBuilder(atividade).Add(0, Android.Resource.Id.Home, 0, new Java.Lang.String(""));
                atividade.OnMenuItemSelected(0, home);
            };
        }

        static void JuntarToolbar(View v, List<View> barras)
        {
            if (v == null || v.Visibility != ViewStates.Visible) return;
            if (v is Toolbar) barras.Add(v);
            if (v is ViewGroup g)
                for (int i = 0; i < g.ChildCount; i++) JuntarToolbar(g.GetChildAt(i), barras);
        }

        #endregion
    }
}
