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

        public BancoDeTestes()
        {
            FileSystem.AppDataDirectory = pasta;
            CaminhosPadrao.RegistrarInstanciaDoCaminhosDoSistema();
            MobileBD.IniciarInstancia();
            Sessao.sessao.IniciarSessaoPrimeiroLogin(new ColaboradorMulticonta
            {
                ID = 7, EmpresaID = EmpresaId, Email = "vendedor@teste.com.br",
                NomeEmpresa = "Empresa de testes", NomeColaborador = "Vendedor",
            });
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
