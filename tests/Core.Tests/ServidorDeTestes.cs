/*
 * Runs the stub backend as a child dotnet process on a newly chosen loopback port, polls it until
 * it answers, and only then installs ContextoDeTestes, sets URL_DA_API and opens the test
 * database. Tests read back what the server stored through Listar. Dispose closes the database,
 * clears the variable, kills the process tree and deletes the temp folder, in that order.
 * ContextoDeTestes runs main-thread work inline, hands background work to the thread pool, and
 * makes dialogs and logging do nothing.
 */
using System.ComponentModel;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Core.Colaboradores;
using Core.Infraestrutura.Utils;
using Newtonsoft.Json.Linq;

namespace Core.Tests
{
    /// <summary>
    /// The backend replacement (stubs/Servidor) on a free 127.0.0.1 port with its own data file, Core's API address
    /// (URL_DA_API, read by ObterUrlDaApi) pointing at it, and a fresh database logged into company 1 as the given
    /// collaborator with the seed's sales rep credentials. Everything is stopped and deleted on Dispose.
    /// </summary>
    public sealed class ServidorDeTestes : IDisposable
    {
        public const string Email = "vendedor@exemplo.com.br", Senha = "vendas123";
        public const int Vendedor = 2;
        /// <summary>
        /// Built once from Email and Senha and used twice: as the Basic Authorization value in
        /// Listar and as EmailSenhaCodificado of the logged-in collaborator.
        /// </summary>
        public static readonly string Credenciais = Formatacao.CodificarEmailSenha(Email, Senha);

        /// <summary>
        /// Created when the instance is built; it holds the server's servidor.json and is deleted
        /// in Dispose.
        /// </summary>
        readonly string pasta = Directory.CreateTempSubdirectory("core-servidor-").FullName;
        readonly Process processo;
        readonly HttpClient http = new() { Timeout = TimeSpan.FromSeconds(10) };
        readonly BancoDeTestes banco;
        public string Api { get; }

        public ServidorDeTestes(int colaboradorLogado = Vendedor, int? pagina = null)
        {
            // Binding port 0 makes the OS assign an unused port; the listener is stopped right
            // away so the server process can bind that number.
            var l = new TcpListener(IPAddress.Loopback, 0);
            l.Start();
            var porta = ((IPEndPoint)l.LocalEndpoint).Port;
            l.Stop();
            Api = $"http://127.0.0.1:{porta}/api/";
            var dll = Path.Combine(AcharRaiz(), "stubs", "Servidor", "bin", Config, "net10.0", "Servidor.dll");
            // The --pagina argument is added only when pagina is given; otherwise the server runs
            // with its own default.
            var args = $"\"{dll}\" --urls http://127.0.0.1:{porta} --dados \"{Path.Combine(pasta, "servidor.json")}\"" + (pagina != null ? $" --pagina {pagina}" : "");
            processo = Process.Start(new ProcessStartInfo("dotnet", args) { UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true });
            // The handlers throw lines away, but reading both redirected streams asynchronously
            // keeps their pipes drained while the server runs.
            processo.OutputDataReceived += (_, _) => { };
            processo.ErrorDataReceived += (_, _) => { };
            processo.BeginOutputReadLine();
            processo.BeginErrorReadLine();
            // Polls every 200 ms. The catch filter swallows connection errors only while the
            // 30-second deadline has not passed and the process is still alive; after that the
            // AggregateException escapes and the constructor fails.
            for (var prazo = DateTime.UtcNow.AddSeconds(30); ; Thread.Sleep(200))
            {
                try { if (http.GetStringAsync(Api + "verificar_online/").Result == "true") break; }
                catch (AggregateException) when (DateTime.UtcNow < prazo && !processo.HasExited) { }
            }

            // Both settings are process-wide, so every test in the run shares them. Dispose clears
            // the variable but leaves the context in place.
            ApplicationEnvironment.DeviceContext = new ContextoDeTestes();
            Environment.SetEnvironmentVariable("URL_DA_API", Api);
            banco = new BancoDeTestes(new ColaboradorMulticonta
            {
                ID = colaboradorLogado, EmpresaID = BancoDeTestes.EmpresaId, Email = Email, EmailSenhaCodificado = Credenciais,
                NomeEmpresa = "Distribuidora Exemplo Ltda", NomeColaborador = "Rui Representante",
            });
        }

        // Same configuration as this test assembly (…/bin/<config>/net10.0/).
        static string Config => Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd('/', '\\')));

        /// <summary>
        /// Walks up from the test binaries' folder to the first ancestor that contains
        /// stubs/Servidor, and throws if no ancestor does.
        /// </summary>
        static string AcharRaiz()
        {
            for (var d = new DirectoryInfo(AppContext.BaseDirectory); d != null; d = d.Parent)
                if (Directory.Exists(Path.Combine(d.FullName, "stubs", "Servidor"))) return d.FullName;
            throw new DirectoryNotFoundException("raiz do repositório não encontrada");
        }

        /// <summary>What the server holds on one sync list for company 1 (read with the sales rep's credentials).</summary>
        public JArray Listar(string caminho)
        {
            var req = new HttpRequestMessage(HttpMethod.Get, Api + caminho + "?ultimo_id=0");
            req.Headers.Add("Authorization", "Basic " + Credenciais);
            // Same company id that BancoDeTestes logs into, so the list read is the one the sync
            // wrote to.
            req.Headers.Add("TORBETEC-EMPRESA", BancoDeTestes.EmpresaId.ToString());
            var resposta = http.Send(req);
            // A non-success status throws here instead of returning a body that does not parse as
            // a JSON array.
            resposta.EnsureSuccessStatusCode();
            return JArray.Parse(resposta.Content.ReadAsStringAsync().Result);
        }

        public void Dispose()
        {
            // The database is closed first, before the environment variable is cleared and the
            // server is stopped.
            banco.Dispose();
            Environment.SetEnvironmentVariable("URL_DA_API", null);
            // Kill(true) also ends child processes of the server; the wait is capped at 5 seconds,
            // and InvalidOperationException is ignored.
            try { if (!processo.HasExited) { processo.Kill(true); processo.WaitForExit(5000); } } catch (InvalidOperationException) { }
            processo.Dispose();
            http.Dispose();
            // An IOException, such as a file still in use, leaves the folder behind instead of
            // failing the test.
            try { Directory.Delete(pasta, true); } catch (IOException) { }
        }
    }

    /// <summary>
    /// The platform's part that the sync reads (app version and platform in every request's identification); there is
    /// no screen, so progress dialogs show nothing and work marshalled to the "main thread" runs in place.
    /// </summary>
    sealed class ContextoDeTestes : IDeviceContext
    {
        public string VersaoAplicativo => "1.0.0";
        public string Versao => "1";
        public string VersaoPlataforma => Environment.OSVersion.VersionString;
        public Plataforma Plataforma => Plataforma.Android;
        public bool EstaEmModoSandbox(string chaveModoSandbox) => false;
        /// <summary>
        /// This and the bitmap members throw, so any test path that reaches them fails.
        /// </summary>
        public void HabilitarModoSandbox(string chaveModoSandbox, bool habilitar) => throw new NotSupportedException();
        /// <summary>
        /// The task is not awaited; the caller goes on at once while the action runs on the thread
        /// pool.
        /// </summary>
        public void RunOnBackgroundThread(Action action) => Task.Run(action);
        public void RunOnMainThread(Action action) => action();
        public void IniciarDialogProgresso(string titulo, string mensagem) { }
        public void NovoIniciarDialogProgresso(string titulo, string mensagem) { }
        public void AtualizarDialogProgresso(string mensagem, bool indeterminado, float progresso) { }
        public void AtualizarProgressoFinalDialog(int progressoFinal) { }
        public void FecharDialogProgresso() { }
        public Task FecharDialogProgressoAsync() => Task.CompletedTask;
        public Task NovoFecharDialogProgressoAsync() => Task.CompletedTask;
        /// <summary>
        /// Shifting the byte count right by 20 gives whole MiB, e.g. 52,428,800 &gt;&gt; 20 = 50.
        /// </summary>
        public int CalcularMemoriaAplicativo() => (int)(GC.GetTotalMemory(false) >> 20);
        public IDisposable GerarBitmap(string base64, int altura, int largura) => throw new NotSupportedException();
        public int CalcularTamanhoBitmap(IDisposable bitmap) => throw new NotSupportedException();
        public void LogarEvento(string nomeDoEvento, IDictionary<string, string> propriedades) { }
        public void LogarErro(Exception exception) { }
        public void LogarErro(Exception exception, IDictionary<string, string> propriedades) { }
        public void DefinirPropriedadesDoUsuario(IDictionary<string, string> propriedades) { }
        public bool InvokeRequired => false;
        public object Invoke(Delegate method, object[] args) => method.DynamicInvoke(args);
        /// <summary>
        /// Runs the delegate synchronously and wraps its result in a completed Task&lt;object&gt;;
        /// EndInvoke works only with a result returned from here.
        /// </summary>
        public IAsyncResult BeginInvoke(Delegate method, object[] args) => Task.FromResult(method.DynamicInvoke(args));
        public object EndInvoke(IAsyncResult result) => ((Task<object>)result).Result;
    }
}
