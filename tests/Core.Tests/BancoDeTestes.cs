using Core.Colaboradores;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Utils;
using Xamarin.Essentials;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Core.Tests
{
    /// <summary>
    /// Opens the app's databases in a temporary data folder and logs a sales rep into company 1,
    /// the way the first login does (IniciarSessaoPrimeiroLogin, then IniciarSessao), so the
    /// rounding settings and the gateways read a real SQLite file created by MobileBD.
    /// </summary>
    public sealed class BancoDeTestes : IDisposable
    {
        public const int EmpresaId = 1;
        readonly string pasta = Path.Combine(Path.GetTempPath(), "core-tests-" + Guid.NewGuid().ToString("N"));

        public BancoDeTestes() : this(new ColaboradorMulticonta
        {
            ID = 7, EmpresaID = EmpresaId, Email = "vendedor@teste.com.br",
            NomeEmpresa = "Empresa de testes", NomeColaborador = "Vendedor",
        })
        { }

        /// <summary>A fresh data folder logged into the given account (a test may build its own, outside the collection).</summary>
        internal BancoDeTestes(ColaboradorMulticonta conta)
        {
            FileSystem.AppDataDirectory = pasta;
            CaminhosPadrao.RegistrarInstanciaDoCaminhosDoSistema();
            Sessao.sessao.ReiniciarSessao();
            MobileBD.IniciarInstancia();
            Sessao.sessao.IniciarSessaoPrimeiroLogin(conta);
            Sessao.sessao.IniciarSessao();
        }

        public void Dispose()
        {
            MobileBD.RemoverTodosOsBancos();
            try { Directory.Delete(pasta, true); } catch (IOException) { }
        }
    }

    [CollectionDefinition("Banco")]
    public class ColecaoBanco : ICollectionFixture<BancoDeTestes> { }
}
