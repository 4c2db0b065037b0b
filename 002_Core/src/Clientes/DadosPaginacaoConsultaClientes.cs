/*
 * Holds the nome_ordenavel and ID of the previous page's last client, which the paged client
 * search binds as its keyset cursor.
 */
namespace Core.Clientes
{
    public class DadosPaginacaoConsultaClientes
    {
        public string UltimoNomePaginaAnterior { get; set; }
        public int UltimoIdPaginaAnterior { get; set; }
        public DadosPaginacaoConsultaClientes(string ultimoNomePaginaAnterior, int ultimoIdPaginaAnterior)
        {
            UltimoNomePaginaAnterior = ultimoNomePaginaAnterior;
            UltimoIdPaginaAnterior = ultimoIdPaginaAnterior;
        }
    }
}
