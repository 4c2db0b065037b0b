// Shared by the tests of the assembly: one backend replacement per name (a fresh data file from the seed), and per
// user a data folder logged in once (first login + full sync, then `sair`); each test gets its own device on a fresh
// copy of that folder against the shared server. Started on first use, killed and deleted when the test assembly has
// run (Execucao, below: vstest ends the test host right after, before a ProcessExit handler could).
//
// xunit runs test classes (each its own collection) in parallel and the tests of one class one after another, so a
// job test class takes `Compartilhado` as IClassFixture and its tests run beside the other classes' ones, at most
// `Vagas` devices at a time. Tests on a shared server see each other's changes: work on records of your own, or name
// a server of your own (ServidorCompartilhado.Obter("…")) when a test changes seed records the others read; tests
// that need a server with nobody logged in yet (the login tests) start their own Ambiente.
using System.Collections.Concurrent;
using System.Reflection;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("App.Tests.Execucao", "App.Tests")]

namespace App.Tests;

public sealed class ServidorCompartilhado
{
    /// <summary>The seed's users, by the name tests give them.</summary>
    public static readonly IReadOnlyDictionary<string, (string Email, string Senha)> Usuarios =
        new Dictionary<string, (string, string)>
        {
            ["vendedor"] = ("vendedor@exemplo.com.br", "vendas123"),
            ["admin"] = ("admin@exemplo.com.br", "admin123"),
        };

    static readonly ConcurrentDictionary<string, Lazy<Task<ServidorCompartilhado>>> Servidores = new();

    /// <summary>Devices running at once over the whole assembly (each is a process of its own; the servers take a core).</summary>
    static readonly SemaphoreSlim Vagas = new(Math.Max(2, Environment.ProcessorCount - 1));

    /// <summary>Kills the servers and deletes their folders.</summary>
    internal static void Encerrar()
    {
        foreach (var s in Servidores.Values)
            if (s.IsValueCreated && s.Value.IsCompletedSuccessfully) s.Value.Result._servidor.Dispose();
    }

    readonly Ambiente _servidor;   // owns the server process and the folder with the data file and the user folders
    readonly ConcurrentDictionary<string, Lazy<Task<string>>> _modelos = new();

    ServidorCompartilhado(Ambiente servidor) => _servidor = servidor;

    public string Api => _servidor.Api;
    public string ArquivoServidor => _servidor.ArquivoServidor;

    /// <summary>The server of that name, started on first use ("comum": the job tests' one).</summary>
    public static Task<ServidorCompartilhado> Obter(string nome = "comum") =>
        Servidores.GetOrAdd(nome, _ => new Lazy<Task<ServidorCompartilhado>>(Iniciar)).Value;

    static async Task<ServidorCompartilhado> Iniciar()
    {
        var servidor = new Ambiente(TimeSpan.FromMinutes(1));
        await servidor.IniciarServidor();
        return new ServidorCompartilhado(servidor);
    }

    /// <summary>A device started on a fresh copy of the user's logged-in data folder ("vendedor" or "admin"), on its
    /// list of orders; dispose it at the end of the test.</summary>
    public async Task<Ambiente> Aparelho(string usuario, TimeSpan? limite = null, string opcoes = null)
    {
        var modelo = await _modelos.GetOrAdd(usuario, u => new Lazy<Task<string>>(() => Logar(u))).Value;
        await Vagas.WaitAsync();
        var amb = new Ambiente(limite ?? TimeSpan.FromMinutes(2), Api, _servidor.Midia, ArquivoServidor, modelo, () => Vagas.Release());
        amb.IniciarAparelho(opcoes);
        return amb;
    }

    /// <summary>First login and full sync of the user, once; the device is closed and its folder kept as the model.</summary>
    async Task<string> Logar(string usuario)
    {
        var (email, senha) = Usuarios[usuario];
        await Vagas.WaitAsync();
        using var amb = new Ambiente(TimeSpan.FromMinutes(2), Api, _servidor.Midia, ArquivoServidor, aoFechar: () => Vagas.Release());
        amb.IniciarAparelho();
        await amb.Comandos(Ambiente.Login(email, senha));
        // The order list: ListagemPedidos2, or ListagemPedidosActivity for a user with its beta feature (the administrator).
        bool NaLista() => (amb.UltimaTela.StartsWith("== ListagemPedidos2 \"") || amb.UltimaTela.StartsWith("== ListagemPedidosActivity \""))
            && !amb.UltimaTela.Split('\n')[0].Contains(" > diálogo");
        if (!await amb.EsperarAte(NaLista))
            throw new InvalidOperationException($"o login de {email} não chegou à lista de pedidos\n" + amb.Fim);
        await amb.Sair();
        var modelo = Path.Combine(_servidor.Pasta, usuario);
        Directory.Move(amb.DadosAparelho, modelo);
        return modelo;
    }
}

/// <summary>The shared "comum" server as a class fixture: `class XTests : IClassFixture&lt;Compartilhado&gt;`, then
/// `using var amb = await fix.Aparelho("vendedor");` in each test.</summary>
public sealed class Compartilhado : IAsyncLifetime
{
    ServidorCompartilhado _servidor;

    public async Task InitializeAsync() => _servidor = await ServidorCompartilhado.Obter();
    public Task DisposeAsync() => Task.CompletedTask;

    public Task<Ambiente> Aparelho(string usuario, TimeSpan? limite = null, string opcoes = null) => _servidor.Aparelho(usuario, limite, opcoes);
}

/// <summary>xunit's own test framework, with ServidorCompartilhado.Encerrar once every test of the assembly has run.</summary>
public sealed class Execucao : XunitTestFramework
{
    public Execucao(IMessageSink mensagens) : base(mensagens) { }

    protected override ITestFrameworkExecutor CreateExecutor(AssemblyName assembly) =>
        new Executor(assembly, SourceInformationProvider, DiagnosticMessageSink);

    sealed class Executor : XunitTestFrameworkExecutor
    {
        public Executor(AssemblyName assembly, ISourceInformationProvider fontes, IMessageSink mensagens) : base(assembly, fontes, mensagens) { }

        protected override async void RunTestCases(IEnumerable<IXunitTestCase> casos, IMessageSink mensagens, ITestFrameworkExecutionOptions opcoes)
        {
            using var execucao = new Corrida(TestAssembly, casos, DiagnosticMessageSink, mensagens, opcoes);
            await execucao.RunAsync();
        }
    }

    sealed class Corrida : XunitTestAssemblyRunner
    {
        public Corrida(ITestAssembly assembly, IEnumerable<IXunitTestCase> casos, IMessageSink diagnosticos, IMessageSink mensagens,
            ITestFrameworkExecutionOptions opcoes) : base(assembly, casos, diagnosticos, mensagens, opcoes) { }

        protected override async Task BeforeTestAssemblyFinishedAsync()
        {
            ServidorCompartilhado.Encerrar();
            await base.BeforeTestAssemblyFinishedAsync();
        }
    }
}
