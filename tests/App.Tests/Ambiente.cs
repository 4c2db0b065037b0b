// One test's world: the backend replacement on a free 127.0.0.1 port with its own data file, and the device
// stand-in with its own data folder, fed commands on stdin; all killed and deleted at the end. A device can also run
// against a server started elsewhere (ServidorCompartilhado), on a copy of a logged-in data folder.
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json;
using System.Text.RegularExpressions;
using SQLite;
using Xunit;

namespace App.Tests;

public sealed class Ambiente : IDisposable
{
    static readonly string Raiz = AcharRaiz();
    // Same configuration as this test assembly (…/bin/<config>/net10.0/).
    static readonly string Config = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/', '\\')));

    readonly DateTime _prazo;
    readonly List<Process> _processos = new();
    readonly StringBuilder _saida = new();
    Action _aoFechar;
    Process _dispositivo;

    public string Pasta { get; } = Directory.CreateTempSubdirectory("app-tests-").FullName;
    public string ArquivoServidor { get; }
    public string DadosAparelho => Path.Combine(Pasta, "aparelho");
    public string BancoDoApp => Path.Combine(DadosAparelho, "files", "1.db3");
    public string Api { get; private set; }
    /// <summary>The server's https address for the images (null when no certificate was made, see .ci/run).</summary>
    public string Midia { get; private set; }
    public HttpClient Http { get; } = new() { Timeout = TimeSpan.FromSeconds(10) };

    public Ambiente(TimeSpan limite)
    {
        _prazo = DateTime.UtcNow + limite;
        ArquivoServidor = Path.Combine(Pasta, "servidor.json");
    }

    /// <summary>A device against a running server; its data folder starts as a copy of <paramref name="modelo"/>
    /// (a logged-in folder) when given. <paramref name="aoFechar"/> runs once on Dispose.</summary>
    public Ambiente(TimeSpan limite, string api, string midia, string arquivoServidor, string modelo = null, Action aoFechar = null)
    {
        _prazo = DateTime.UtcNow + limite;
        Api = api;
        Midia = midia;
        ArquivoServidor = arquivoServidor;
        _aoFechar = aoFechar;
        if (modelo != null) Copiar(new DirectoryInfo(modelo), DadosAparelho);
    }

    static void Copiar(DirectoryInfo de, string para)
    {
        Directory.CreateDirectory(para);
        foreach (var f in de.GetFiles()) f.CopyTo(Path.Combine(para, f.Name));
        foreach (var d in de.GetDirectories()) Copiar(d, Path.Combine(para, d.Name));
    }

    TimeSpan Resta => _prazo - DateTime.UtcNow;

    static string AcharRaiz()
    {
        for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
            if (Directory.Exists(Path.Combine(d.FullName, "stubs", "Servidor"))) return d.FullName;
        throw new DirectoryNotFoundException("raiz do repositório não encontrada");
    }

    static string Programa(string nome) =>
        Path.Combine(Raiz, "stubs", nome, "bin", Config, "net10.0", nome + ".dll");

    Process Iniciar(string dll, string argumentos, bool entrada)
    {
        var p = new Process { StartInfo = new ProcessStartInfo("dotnet", $"\"{dll}\" {argumentos}")
        {
            RedirectStandardInput = entrada, RedirectStandardOutput = true, RedirectStandardError = true,
            StandardOutputEncoding = Encoding.UTF8, UseShellExecute = false,
        } };
        p.OutputDataReceived += (_, e) => { if (e.Data != null) lock (_saida) _saida.AppendLine(e.Data); };
        p.ErrorDataReceived += (_, e) => { if (e.Data != null) lock (_saida) _saida.AppendLine("[stderr] " + e.Data); };
        p.Start();
        p.BeginOutputReadLine();
        p.BeginErrorReadLine();
        _processos.Add(p);
        return p;
    }

    /// <summary>The server's command line: the one place for its start arguments.</summary>
    static string ArgumentosDoServidor(int porta, int portaHttps, string arquivo) => File.Exists(Certificado + "certificado.pem")
        ? $"--urls \"http://127.0.0.1:{porta};https://127.0.0.1:{portaHttps}\" --certificado {Certificado}certificado.pem --chave {Certificado}chave.pem --dados \"{arquivo}\""
        : $"--urls http://127.0.0.1:{porta} --dados \"{arquivo}\"";

    /// <summary>Where .ci/run (stubs/Servidor/certificado.sh) leaves the trusted certificate for 127.0.0.1.</summary>
    const string Certificado = "/tmp/servidor-substituto/";

    static int PortaLivre()
    {
        var l = new TcpListener(IPAddress.Loopback, 0);
        l.Start();
        var porta = ((IPEndPoint)l.LocalEndpoint).Port;
        l.Stop();
        return porta;
    }

    /// <summary>Starts the server on a free port and waits until verificar_online/ answers.</summary>
    public async Task IniciarServidor()
    {
        int porta = PortaLivre(), portaHttps = PortaLivre();
        Api = $"http://127.0.0.1:{porta}/api/";
        if (File.Exists(Certificado + "certificado.pem")) Midia = $"https://127.0.0.1:{portaHttps}/midia/";
        Iniciar(Programa("Servidor"), ArgumentosDoServidor(porta, portaHttps, ArquivoServidor), false);
        while (true)
        {
            try
            {
                if (await Http.GetStringAsync(Api + "verificar_online/") == "true") return;
            }
            catch (HttpRequestException) { }
            if (Resta <= TimeSpan.Zero) throw new TimeoutException("o servidor não respondeu\n" + Saida);
            await Task.Delay(200);
        }
    }

    /// <summary>Starts the device on the app's data folder, against the server; <paramref name="opcoes"/> are more of its
    /// options (`--local lat,lon`, `--reiniciado`).</summary>
    public void IniciarAparelho(string opcoes = null) =>
        _dispositivo = Iniciar(Programa("Dispositivo"), $"--dados \"{DadosAparelho}\" --api {Api} --s3 {Api[..^4]}" + (Midia != null ? $" --midia {Midia}" : "") + (opcoes != null ? " " + opcoes : ""), true);

    /// <summary>From the welcome screen to the login screen, then the e-mail, the password, and "Entrar".</summary>
    public static string[] Login(string email, string senha) => new[] { "tocar tela_inicial_logar",
        $"digitar inputEmailEditText {email}", $"digitar inputSenhaEditText {senha}", "tocar button_entrar", "esperar", "tela" };

    /// <summary>Closes the device with `sair` and waits until it has exited (its data folder is then complete).</summary>
    public async Task Sair()
    {
        await _dispositivo.StandardInput.WriteLineAsync("sair");
        await _dispositivo.StandardInput.FlushAsync();
        using var cts = new CancellationTokenSource(Resta > TimeSpan.Zero ? Resta : TimeSpan.FromSeconds(1));
        try { await _dispositivo.WaitForExitAsync(cts.Token); }
        catch (OperationCanceledException) { throw new TimeoutException("o aparelho não fechou\n" + Fim); }
    }

    /// <summary>Sends commands, then waits until the device has run them all (it echoes a marker after them).</summary>
    public async Task<string> Comandos(params string[] linhas)
    {
        var marca = "marca-" + Guid.NewGuid().ToString("N");
        foreach (var l in linhas.Append(marca)) await _dispositivo.StandardInput.WriteLineAsync(l);
        await _dispositivo.StandardInput.FlushAsync();
        while (!Saida.Contains("> " + marca))
        {
            if (_dispositivo.HasExited) throw new InvalidOperationException("o aparelho fechou\n" + Saida);
            if (Resta <= TimeSpan.Zero) throw new TimeoutException("tempo esgotado no aparelho\n" + Saida);
            await Task.Delay(100);
        }
        return Saida;
    }

    /// <summary>Lets the app run, a second at a time as a user waits, until the condition holds (or time is nearly up).</summary>
    public async Task<bool> EsperarAte(Func<bool> condicao)
    {
        while (!condicao())
        {
            if (Resta < TimeSpan.FromSeconds(5)) return false;
            await Comandos("esperar 1", "tela");
        }
        return true;
    }

    /// <summary>Waits until the screen is the activity's, no dialog on it.</summary>
    public async Task<string> EsperarTela(string atividade)
    {
        await EsperarAte(() => UltimaTela.StartsWith("== " + atividade + " \"") && !UltimaTela.Split('\n')[0].Contains(" > diálogo"));
        return UltimaTela;
    }

    /// <summary>Opens the side menu (the bar's home button) and picks the item with that title, then waits.</summary>
    public async Task DoMenu(string titulo)
    {
        await Comandos("menu home", "tela");
        await Comandos($"item rv_menu_lista_de_itens {Posicao($"\"{titulo}\"")}", "esperar", "tela");
    }

    /// <summary>Asserts that the screen becomes the activity's, no dialog on it.</summary>
    public async Task NaTela(string atividade)
    {
        var tela = await EsperarTela(atividade);
        Xunit.Assert.True(tela.StartsWith("== " + atividade + " \"") && !tela.Split('\n')[0].Contains("diálogo"), $"esperava {atividade}:\n" + Fim);
    }

    /// <summary>Asserts that the app never stopped (an exception escaping it).</summary>
    public void SemQuebra() => Xunit.Assert.False(Saida.Contains("o aplicativo parou"), "o aplicativo parou:\n" + Fim);

    /// <summary>The end of the output, for failure messages.</summary>
    public string Fim => Saida.Length > 5000 ? "…" + Saida.Substring(Saida.Length - 5000) : Saida;

    public string Saida { get { lock (_saida) return _saida.ToString(); } }

    /// <summary>The last screen the device printed in full (from its header line on).</summary>
    public string UltimaTela
    {
        get
        {
            var s = Saida;
            var i = s.LastIndexOf("\n== ", StringComparison.Ordinal);
            if (i < 0) return "";
            var fim = s.IndexOf("\n> ", i, StringComparison.Ordinal);
            return fim < 0 ? s.Substring(i + 1) : s.Substring(i + 1, fim - i);
        }
    }

    /// <summary>The list row (#n) on the last screen whose line has the text.</summary>
    public string Posicao(string texto)
    {
        var linha = Regex.Match(UltimaTela, @"#(\d+) [^\n]*" + Regex.Escape(texto));
        Assert.True(linha.Success, $"sem {texto} na tela:\n" + Fim);
        return linha.Groups[1].Value;
    }

    /// <summary>Rows of the phone's database (1.db3), mapped as sqlite-net maps them ([Table], [Column]).</summary>
    public List<T> NoAparelho<T>(string sql, params object[] argumentos) where T : new()
    {
        using var db = new SQLiteConnection(BancoDoApp, SQLiteOpenFlags.ReadOnly);
        return db.Query<T>(sql, argumentos);
    }

    public List<T> NoAparelho<T>() where T : new()
    {
        using var db = new SQLiteConnection(BancoDoApp, SQLiteOpenFlags.ReadOnly);
        return db.Table<T>().ToList();
    }

    /// <summary>The rows of one of the server's tables (as its API names them: "clientes/", "pedidos/" …) in the first
    /// company of its data file; null while the server is rewriting the file.</summary>
    public List<JsonElement> NoServidor(string tabela)
    {
        try
        {
            using var json = JsonDocument.Parse(File.ReadAllText(ArquivoServidor));
            return json.RootElement.GetProperty("empresas")[0].GetProperty("tabelas").GetProperty(tabela)
                .EnumerateArray().Select(e => e.Clone()).ToList();
        }
        catch (IOException) { return null; }
        catch (JsonException) { return null; }
    }

    public void Dispose()
    {
        foreach (var p in _processos)
        {
            try { if (!p.HasExited) { p.Kill(true); p.WaitForExit(5000); } } catch (InvalidOperationException) { }
            p.Dispose();
        }
        Http.Dispose();
        try { Directory.Delete(Pasta, true); } catch (IOException) { }
        Interlocked.Exchange(ref _aoFechar, null)?.Invoke();
    }
}
