using Core.Clientes;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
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
    }
}
