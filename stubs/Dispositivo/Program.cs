// The stand-in for the Android device: starts the app as Android does (its [Application] class, OnCreate, then the
// [Activity(MainLauncher = true)] activity) through the runtime in stubs/Android (Android.Host), shows the screen as
// text and takes the user's commands on standard input, one a line; after each one it runs the UI loop until idle.
using System.Globalization;
using System.Text;
using Android.Host;
using Android.Views;
using Android.Widget;

namespace Aparelho
{
    /// <summary>
    /// Drives the app from standard input. Main reads the options, starts the app and drains its
    /// loop once, then handles one line at a time. Comando resolves the target view and checks its
    /// arguments on the calling thread before anything runs; an ErroDeComando is printed and
    /// nothing is posted. Any action it returns is posted to the UI loop, then RodarAteQuieto runs
    /// the loop and the screen is printed again. Rodar sets the shared quebrou flag whenever the
    /// app throws, and that flag makes the exit code 1.
    /// </summary>
    static class Program
    {
        const string Uso =
@"uso: dotnet run --project stubs/Dispositivo -- --dados <pasta> [--api <http://127.0.0.1:5080/api/>] [--midia <url>] [--s3 <url>] [--local <lat>,<lon>] [--sem <app>]
  --dados   pasta de dados do aparelho (arquivos, preferências, banco do app)
  --api     endereço da API (variável URL_DA_API); sem ele vale o do próprio app
  --midia   endereço das imagens das variações (variável URL_DA_MIDIA), p. ex. https://127.0.0.1:5443/midia/
  --s3      endereço do S3 dos envios de arquivo (variável URL_DO_S3), p. ex. http://127.0.0.1:5080/
  --local   posição do aparelho (Geolocation), p. ex. -8.05,-34.9
  --sem     um dos outros aplicativos do aparelho que ele não tem, pelo nome, p. ex. ""Leitor de PDF""
  --reiniciado  o aparelho acabou de ligar: o app recebe BOOT_COMPLETED e nenhuma tela abre ('abrir' abre o app)";

        const string Comandos =
@"comandos (um por linha). <alvo> é a view:
    <id>          o nome do id, p. ex. btnEntrar ou android:button1 (o item de menu que abriu um SearchView o nomeia)
    ""texto""       a view sem id que mostra esse texto (maiúsculas ou não), p. ex. ""NÃO ENVIADOS""
    ...[n]        a n-ésima (de 0) das views visíveis com esse id ou texto, p. ex. etxt_Preco[1]
    .../k         a k-ésima (de 0) filha visível dessa view, p. ex. customToggleButtonsArea/1
  tocar <alvo> [n]          toca a view (clique); numa Toolbar, o botão de navegação
  segurar <alvo> [n]        toque longo
  digitar <alvo> <texto>    põe o texto no campo (DatePicker: aaaa-mm-dd; TimePicker: hh:mm; SearchView: QueryTextChange)
  confirmar <alvo>          tecla de ação do teclado no campo (SearchView: envia a pesquisa, QueryTextSubmit)
  item <alvo> <n>           escolhe o item n (de 0) de lista, spinner, recycler, abas, pager ou das sugestões abertas de um campo
  tocarnoitem <lista> <n> <alvo>   toca a view <alvo> dentro do item n (de 0) da lista ou recycler
  menu <id|título>          escolhe um item de menu (opções, toolbar, gaveta, popup); um item de pesquisa abre o seu
                            SearchView na barra; 'menu home' = botão de voltar da barra
  codigo [texto]            o código de barras que a próxima leitura da câmera devolve (sem texto: a leitura é cancelada)
  botao <positivo|negativo|neutro|texto>   aperta um botão do diálogo aberto
  voltar                    tecla voltar (com um SearchView aberto na barra, fecha-o)
  tela                      mostra a tela inteira
  esperar [segundos]        roda o aplicativo até ficar ocioso (até 30 s); com segundos, roda esse tempo todo e depois até ficar ocioso
  notificacao [n]           lista as notificações; com n (de 0), toca nela (abre o que ela indica)
  abrir                     abre o aplicativo pelo ícone (se não houver tela dele aberta)
  link <n|texto>            segue o link n (de 0) ou com o texto da página web da tela
  sair";

        static readonly TimeSpan limitePadrao = TimeSpan.FromSeconds(10);
        static bool quebrou;

        static int Main(string[] args)
        {
            Console.OutputEncoding = Encoding.UTF8;
            string dados = null, api = null, midia = null, s3 = null, local = null;
            var reiniciado = false;
            for (int i = 0; i < args.Length; i++)
            {
                var valor = i + 1 < args.Length ? args[i + 1] : null;
                switch (args[i])
                {
                    case "--dados": dados = valor; i++; break;
                    case "--api": api = valor; i++; break;
                    case "--midia": midia = valor; i++; break;
                    case "--s3": s3 = valor; i++; break;
                    case "--local": local = valor; i++; break;
                    case "--sem": Dispositivo.AplicativosExternos.RemoveAll(a => a.Nome == valor); i++; break;
                    case "--reiniciado": reiniciado = true; break;
                    case "-h": case "--help": case "--ajuda": Console.WriteLine(Uso + "\n" + Comandos); return 0;
                    default: Console.Error.WriteLine("opção desconhecida: " + args[i] + "\n" + Uso); return 2;
                }
            }
            if (string.IsNullOrEmpty(dados))
            {
                Console.Error.WriteLine("falta --dados <pasta>\n" + Uso);
                return 2;
            }
            if (api != null) Environment.SetEnvironmentVariable("URL_DA_API", api);
            if (midia != null) Environment.SetEnvironmentVariable("URL_DA_MIDIA", midia);
            if (s3 != null) Environment.SetEnvironmentVariable("URL_DO_S3", s3);
            if (local != null)
            {
                var partes = local.Split(',');
                if (partes.Length != 2 || !double.TryParse(partes[0], NumberStyles.Float, CultureInfo.InvariantCulture, out var lat)
                    || !double.TryParse(partes[1], NumberStyles.Float, CultureInfo.InvariantCulture, out var lon))
                {
                    Console.Error.WriteLine("--local espera <lat>,<lon>, p. ex. -8.05,-34.9");
                    return 2;
                }
                Xamarin.Essentials.Geolocation.Atual = new Xamarin.Essentials.Location(lat, lon);
            }
            dados = Path.GetFullPath(dados);
            // DISPOSITIVO_EXCECOES=1 prints every exception as it is thrown (stderr), caught ones too: the app hands what it
            // catches to Sentry, which the stand-in never starts.
            if (Environment.GetEnvironmentVariable("DISPOSITIVO_EXCECOES") == "1")
                AppDomain.CurrentDomain.FirstChanceException += (_, e) =>
                    Console.Error.WriteLine("! exceção: " + e.Exception.GetType().Name + ": " + e.Exception.Message + "\n" + string.Join("\n", new System.Diagnostics.StackTrace(1, true).ToString().Split('\n').Take(12)));
            // The app's res/ tree is copied beside the program (App.Droid.csproj copies Resources/ to the output).
            Recursos.Pasta = Path.Combine(AppContext.BaseDirectory, "Resources");
            Console.WriteLine($"Dispositivo: dados em {dados}; API {api ?? "(a do aplicativo)"}; local {local ?? "(nenhum)"}. 'ajuda' lista os comandos.");

            var tela = new Tela();
            Rodar(() => Dispositivo.Iniciar(typeof(App.Droid.Resource).Assembly, dados, reiniciado));
            Rodar(() => RodarAteQuieto(tela, limitePadrao));
            tela.Mostrar(true);

            string linha;
            while (true)
            {
                if (!Console.IsInputRedirected) Console.Write("> ");
                if ((linha = Console.ReadLine()) == null) break;
                linha = linha.Trim();
                if (linha.Length == 0 || linha.StartsWith("#")) continue;
                if (Console.IsInputRedirected) Console.WriteLine("> " + linha);
                var espaco = linha.IndexOf(' ');
                var comando = (espaco < 0 ? linha : linha.Substring(0, espaco)).ToLowerInvariant();
                var resto = espaco < 0 ? "" : linha.Substring(espaco + 1).Trim();
                if (comando == "sair") break;
                if (comando == "ajuda") { Console.WriteLine(Comandos); continue; }
                var limite = limitePadrao;
                var pausa = false;
                try
                {
                    var acao = Comando(tela, comando, resto, ref limite, ref pausa);
                    if (acao != null) Dispositivo.Post(acao);
                }
                catch (ErroDeComando e)
                {
                    Console.WriteLine("? " + e.Message);
                    continue;
                }
                // A pause (esperar <s>) keeps the loop going the whole time, for work the app runs off the loop to come back;
                // then, as after any command, until idle.
                Rodar(() => { if (pausa) Dispositivo.RodarAte(() => false, limite); RodarAteQuieto(tela, pausa ? limitePadrao : limite); });
                tela.Mostrar(comando == "tela");
            }
            return quebrou ? 1 : 0;
        }

        /// <summary>
        /// Runs the loop until idle (work the app started off the loop included), then a moment more while the screen
        /// still changes: work not begun as a task (a timer, a thread of its own) isn't known to the loop until it posts back.
        /// </summary>
        static void RodarAteQuieto(Tela tela, TimeSpan limite)
        {
            var fim = DateTime.UtcNow + limite;
            while (true)
            {
                Dispositivo.RodarAteOcioso(limite);
                var antes = tela.Retrato();
                Dispositivo.RodarAte(() => false, TimeSpan.FromMilliseconds(400));
                if (tela.Retrato() == antes || DateTime.UtcNow >= fim) return;
            }
        }

        /// <summary>Runs the app's work; an exception escaping it is the app stopping (the device shows it and goes on).</summary>
        static void Rodar(Action acao)
        {
            try
            {
                acao();
            }
            catch (Exception e)
            {
                // On Android an uncaught exception ends the app's process. Here only the work that
                // threw is lost: the loop and the app's state carry on, and only the exit code
                // records it.
                quebrou = true;
                Console.WriteLine("!!! o aplicativo parou: " + e);
            }
        }

        /// <summary>What a command does on the UI loop (null when it only runs the loop or shows the screen).</summary>
        static Action Comando(Tela tela, string comando, string resto, ref TimeSpan limite, ref bool pausa)
        {
            // The view named first (an id or a quoted text, see Comandos), then the rest of the line.
            var (alvo, depois) = Separar(resto);
            var args = depois.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            string Arg(int i, string nome) => i < args.Length ? args[i] : throw new ErroDeComando($"falta {nome}");
            int Ordem(int i) => i < args.Length ? Numero(args[i]) : 0;
            string Alvo() => alvo.Length > 0 ? alvo : throw new ErroDeComando("falta <alvo>");
            switch (comando)
            {
                case "tocar":
                {
                    var v = tela.Achar(Alvo(), Ordem(0));
                    if (v is AndroidX.AppCompat.Widget.Toolbar barra) return barra.PerformNavigationClick;
                    return () => Tocar(v);
                }
                case "segurar":
                {
                    var v = tela.Achar(Alvo(), Ordem(0));
                    return () => v.PerformLongClick();
                }
                case "digitar":
                    return Digitar(tela.Achar(Alvo(), 0), depois);
                case "confirmar":
                    return Confirmar(tela.Achar(Alvo(), 0));
                case "item":
                    return Item(tela.Achar(Alvo(), 0), Numero(Arg(0, "<n>")));
                case "tocarnoitem":
                {
                    var linha = ItemDaLista(tela.Achar(Alvo(), 0), Numero(Arg(0, "<n>")));
                    var (dentro, _) = Separar(Separar(depois).Resto);
                    var v = tela.Achar(dentro.Length > 0 ? dentro : throw new ErroDeComando("falta <alvo> dentro do item"), 0, linha);
                    return () => Tocar(v);
                }
                case "codigo":
                    ZXing.Mobile.MobileBarcodeScanner.CodigoLido = resto.Length > 0 ? resto : null;
                    Console.WriteLine(resto.Length > 0 ? $"(a próxima leitura de código devolve {resto})" : "(a próxima leitura de código é cancelada)");
                    return null;
                case "menu":
                {
                    if (resto.Length == 0) throw new ErroDeComando("falta <id|título>");
                    if (resto == "home" || resto == "android:home")
                        return tela.AcoesExpandidas().FirstOrDefault().Item is IMenuItem aberto ? () => aberto.CollapseActionView() : tela.Subir();
                    var (menu, item) = tela.AcharItemDeMenu(resto);
                    if (!item.IsEnabled) throw new ErroDeComando($"o item '{resto}' está desabilitado");
                    return () =>
                    {
                        if (item is MenuItemImpl impl) impl.Executar();
                        else menu.PerformIdentifierAction(item.ItemId, MenuPerformFlags.None);
                    };
                }
                case "botao":
                {
                    if (resto.Length == 0) throw new ErroDeComando("falta <positivo|negativo|neutro|texto>");
                    var v = tela.AcharBotao(resto);
                    return () => v.PerformClick();
                }
                case "voltar":
                    // AppCompat's back press first collapses an action view expanded in the bar.
                    if (tela.AcoesExpandidas().FirstOrDefault().Item is IMenuItem expandido) return () => expandido.CollapseActionView();
                    Dispositivo.Voltar();
                    return null;
                case "tela":
                    return null;
                case "notificacao":
                    return Sistema.Notificacao(resto);
                case "abrir":
                    return Dispositivo.AbrirAplicativo;
                case "link":
                    return Sistema.Link(resto);
                case "esperar":
                    pausa = alvo.Length > 0;
                    limite = TimeSpan.FromSeconds(pausa ? Numero(alvo) : 30);
                    return null;
                default:
                    throw new ErroDeComando($"comando desconhecido '{comando}' ('ajuda' lista os comandos)");
            }
        }

        /// <summary>
        /// A tap: a touch down and up on the view (touch listeners, then the click of a clickable view); a view that
        /// doesn't take the touch leaves it to its parent, as Android's touch dispatch does.
        /// </summary>
        static void Tocar(View v)
        {
            for (var alvo = v; alvo != null; alvo = alvo.Parent as View)
            {
                var agora = Environment.TickCount64;
                // The down and up events share one timestamp and sit at position 0,0 of the view.
                // A real finger tap lands where it is pressed and lifts later, so listeners that
                // read coordinates or duration see other values than on a device.
                if (!alvo.DispatchTouchEvent(MotionEvent.Obtain(agora, agora, MotionEventActions.Down, 0, 0, 0))) continue;
                alvo.DispatchTouchEvent(MotionEvent.Obtain(agora, agora, MotionEventActions.Up, 0, 0, 0));
                return;
            }
        }

        /// <summary>The first word of a line, or a quoted text with what follows it up to a space; and the rest.</summary>
        static (string Alvo, string Resto) Separar(string linha)
        {
            var inicio = linha.StartsWith("\"") ? Math.Max(linha.IndexOf('"', 1), 0) : 0;
            var fim = linha.IndexOf(' ', inicio);
            return fim < 0 ? (linha, "") : (linha.Substring(0, fim), linha.Substring(fim + 1).TrimStart());
        }

        static int Numero(string texto)
            => int.TryParse(texto, NumberStyles.Integer, CultureInfo.InvariantCulture, out var n) && n >= 0 ? n : throw new ErroDeComando($"número inválido '{texto}'");

        static Action Digitar(View v, string texto)
        {
            switch (v)
            {
                case DatePicker data:
                    if (!DateTime.TryParseExact(texto, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.None, out var d))
                        throw new ErroDeComando("data no formato aaaa-mm-dd");
                    return () => data.UpdateDate(d.Year, d.Month - 1, d.Day);
                case TimePicker hora:
                    if (!TimeSpan.TryParseExact(texto, @"h\:mm", CultureInfo.InvariantCulture, out var h))
                        throw new ErroDeComando("hora no formato hh:mm");
                    return () => { hora.Hour = h.Hours; hora.Minute = h.Minutes; };
                case TextView campo:
                    if (!campo.Enabled) throw new ErroDeComando("o campo está desabilitado");
                    return () =>
                    {
                        campo.RequestFocus();
                        // The whole text is set in one assignment, so text watchers see a single
                        // change. A real keyboard would send one change per key or per committed
                        // word.
                        campo.Text = texto;
                    };
                case AndroidX.AppCompat.Widget.SearchView busca:
                    return () => busca.SetQuery(texto, false);
                default:
                    throw new ErroDeComando($"não dá para digitar num {v.GetType().Name}");
            }
        }

        /// <summary>The keyboard's action key in a field: a SearchView submits its query; a text field gets its editor action.</summary>
        static Action Confirmar(View v)
        {
            switch (v)
            {
                case AndroidX.AppCompat.Widget.SearchView busca:
                    return () => busca.SetQuery(busca.Query, true);
                case TextView campo:
                {
                    var acao = campo.ImeOptions & Android.Views.InputMethods.ImeAction.ImeMaskAction;
                    return () => campo.OnEditorAction(acao == Android.Views.InputMethods.ImeAction.Unspecified ? Android.Views.InputMethods.ImeAction.Done : acao);
                }
                default:
                    throw new ErroDeComando($"{v.GetType().Name} não é um campo");
            }
        }

        /// <summary>The view of item n of a list or recycler.</summary>
        static View ItemDaLista(View v, int n)
        {
            switch (v)
            {
                case AdapterView lista:
                    return n < lista.ChildCount ? lista.GetChildAt(n) : throw new ErroDeComando($"a lista mostra {lista.ChildCount} itens");
                case AndroidX.RecyclerView.Widget.RecyclerView recycler:
                    return recycler.FindViewHolderForAdapterPosition(n)?.ItemView
                        ?? throw new ErroDeComando($"a lista tem {recycler.GetAdapter()?.ItemCount ?? 0} itens");
                default:
                    throw new ErroDeComando($"{v.GetType().Name} não é uma lista");
            }
        }

        static Action Item(View v, int n)
        {
            switch (v)
            {
                case AbsSpinner spinner:
                    if (n >= spinner.Count) throw new ErroDeComando($"o spinner tem {spinner.Count} itens");
                    return () => spinner.SetSelection(n);
                case AdapterView lista:
                    if (n >= lista.Count) throw new ErroDeComando($"a lista tem {lista.Count} itens");
                    return () => lista.PerformItemClick(lista.GetChildAt(n), n, lista.GetItemIdAtPosition(n));
                case AndroidX.RecyclerView.Widget.RecyclerView recycler:
                {
                    var holder = recycler.FindViewHolderForAdapterPosition(n);
                    if (holder == null) throw new ErroDeComando($"a lista tem {recycler.GetAdapter()?.ItemCount ?? 0} itens");
                    return () => holder.ItemView.PerformClick();
                }
                case AutoCompleteTextView campo when campo.Adapter != null:
                    // its drop-down list (opened first if it isn't showing): the row tapped as a person picks a suggestion
                    if (n >= campo.Adapter.Count) throw new ErroDeComando($"a lista de sugestões tem {campo.Adapter.Count} itens");
                    return () =>
                    {
                        if (!campo.IsPopupShowing) campo.ShowDropDown();
                        var suspensa = campo.ListaSuspensa;
                        suspensa.PerformItemClick(suspensa.GetChildAt(n), n, suspensa.GetItemIdAtPosition(n));
                    };
                case Google.Android.Material.Tabs.TabLayout abas:
                {
                    var aba = abas.GetTabAt(n) ?? throw new ErroDeComando($"há {abas.TabCount} abas");
                    return () => aba.Select();
                }
                case AndroidX.ViewPager.Widget.ViewPager pager:
                    return () => pager.CurrentItem = n;
                case AndroidX.ViewPager2.Widget.ViewPager2 pager2:
                    return () => pager2.CurrentItem = n;
                default:
                    throw new ErroDeComando($"{v.GetType().Name} não tem itens");
            }
        }
    }

    /// <summary>A command the device cannot carry out (no such view, bad number...): told to the user, the app untouched.</summary>
    sealed class ErroDeComando : Exception
    {
        public ErroDeComando(string mensagem) : base(mensagem) { }
    }
}
