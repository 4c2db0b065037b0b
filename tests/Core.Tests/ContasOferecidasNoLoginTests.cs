using Core.Clientes;
using Core.Colaboradores;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// Which accounts a login offers: only those whose payment tolerance (data_tolerancia) is today or later,
    /// or any account of an administrator.
    /// </summary>
    [Collection("Banco")]
    public class ContasOferecidasNoLoginTests
    {
        static readonly DateTime OntemNoFimDoDia = DateTime.Today.AddSeconds(-1), VencidaHaUmAno = DateTime.Today.AddYears(-1);

        static ColaboradorMulticonta Conta(int id, DateTime tolerancia, bool administrador = false, string email = "vendedor@teste.com.br") =>
            new() { ID = id, EmpresaID = id, Email = email, DataTolerancia = tolerancia, Administrador = administrador };

        // The list the server answered, as LoginController filters it before offering the accounts.
        [Fact]
        public void Login_OfereceSoContasNaToleranciaOuDeAdministrador()
        {
            var contas = new List<ColaboradorMulticonta>
            {
                Conta(1, OntemNoFimDoDia), Conta(2, DateTime.Today), Conta(3, VencidaHaUmAno, administrador: true),
                Conta(4, default), Conta(5, DateTime.Today.AddHours(8)),
            };

            Assert.Equal(new[] { 2, 3, 5 }, ColaboradorMulticonta.FiltrarLiberados(contas).Select(c => c.ID));
        }

        // The same rule as an SQL query on the stored accounts of the logged user's e-mail (the menu's account switch).
        [Fact]
        public void TrocaDeConta_OfereceSoAsGuardadasNaToleranciaOuDeAdministrador()
        {
            foreach (var conta in new[] { Conta(901, DateTime.Today), Conta(902, OntemNoFimDoDia), Conta(903, VencidaHaUmAno, administrador: true),
                                          Conta(904, DateTime.Today.AddDays(5), email: "outro@teste.com.br") })
                MulticontasBD.bd.database.Insert(conta);

            Assert.Equal(new[] { 901, 903 }, ColaboradorMulticonta.BuscarLiberados().Select(c => c.ID).Where(id => id > 900).OrderBy(id => id));
        }
    }

    /// <summary>The integrity check over every database file: a file too damaged to be checked at all is corrupt too.</summary>
    [Collection("Banco")]
    public class BancosCorrompidosTests
    {
        [Fact]
        public void VerificarBancosCorrompidos_ArquivosQueNaoSaoBanco_ContamComoCorrompidos()
        {
            var danificados = new[] { MobileBD.CaminhoBd("991"), MobileBD.CaminhoBd("992") };
            try
            {
                foreach (var arquivo in danificados) File.WriteAllText(arquivo, "isto não é um banco de dados SQLite, só texto");

                var resultado = MobileBD.VerificarBancosCorrompidos();

                Assert.True(resultado.TemBancoCorrompido);
                Assert.Equal(danificados, resultado.BancosCorrompidos.OrderBy(b => b));
            }
            finally
            {
                foreach (var arquivo in danificados) File.Delete(arquivo);
            }
        }
    }

    /// <summary>A session whose user is no longer in the server's account list has lost access: the sync stops there.</summary>
    public class PerdaDeAcessoTests
    {
        [Fact]
        public async Task Sincronizar_ComUsuarioQueOServidorNaoListaMais_PerdeuAcessoENadaBaixa()
        {
            // Valid credentials, but the session's collaborator (7) is not the server's account for them (2).
            using var servidor = new ServidorDeTestes(colaboradorLogado: 7);
            using var sincronizador = new Sincronizador(ServidorDeTestes.Credenciais);

            var resultado = await sincronizador.SincronizarModels();

            Assert.Equal(StatusSincronizacao.PerdeuAcesso, resultado.Status);
            Assert.Empty(MobileBD.bd.database.Table<Cliente>().ToList());
        }
    }
}
