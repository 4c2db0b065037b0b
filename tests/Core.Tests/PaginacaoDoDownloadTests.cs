using Core.Clientes;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Core.Sincronizacao.UI;
using Xunit;

namespace Core.Tests
{
    /// <summary>
    /// Keyset paging of the download: while the server says more pages are left (TORBETEC_REQUISICOES_EXTRAS > 0),
    /// the app asks again after the greatest (ultima_alteracao, id) it has stored.
    /// </summary>
    public class PaginacaoDoDownloadTests
    {
        [Fact]
        public async Task SincronizacaoCompleta_UmRegistroPorPagina_GuardaTodosOsClientes()
        {
            // The seed's customers share one ultima_alteracao, so each next page hangs on the id alone.
            using var servidor = new ServidorDeTestes(pagina: 1);
            using var sincronizador = new Sincronizador(ServidorDeTestes.Credenciais);

            var resultado = await sincronizador.SincronizarModels();

            Assert.True(resultado.Status == StatusSincronizacao.Sucesso, $"{resultado.Status}: {resultado.Mensagem}");
            Assert.Equal(new[] { 100, 101, 102, 103 }, MobileBD.bd.database.Table<Cliente>().OrderBy(c => c.ID).ToList().Select(c => c.ID));
        }

        [Fact]
        public void TentarNovamente_AposUmaFalha_OGrupoTerminaComSucesso()
        {
            // The sync screen keeps one EntidadesViewModel across attempts ("Tentar novamente").
            var entidades = new EntidadesViewModel();
            var clientes = new ModelSincronizacao { Grupo = ModelSincronizacaoGrupo.Cliente };
            var resultados = new List<string>();
            entidades.AoFinalizarSincronizacaoComSucessoDaEntidade += (s, e) => resultados.Add("sucesso");
            entidades.AoFinalizarSincronizacaoComErroDaEntidade += (s, e) => resultados.Add("erro");

            entidades.NotificarSincronizacaoIniciada();
            entidades.ExecutarPrepararSincronizacao(this, clientes);
            entidades.ExecutarIniciarSincronizacao(this, clientes);
            entidades.ExecutarFinalizarSincronizacaoComErro(this, clientes);

            entidades.NotificarSincronizacaoIniciada();
            entidades.ExecutarPrepararSincronizacao(this, clientes);
            entidades.ExecutarIniciarSincronizacao(this, clientes);
            entidades.ExecutarFinalizarSincronizacaoComSucesso(this, clientes);

            Assert.Equal(new[] { "erro", "sucesso" }, resultados);
        }
    }
}
