/*
 * Footer states for the invoice list, valued from zero in declaration order.
 */
namespace App.Droid.Clientes.NotasFiscais.Adapters
{
    public enum ENotaFiscalFooterEstadoEnum
    {
        SemProximaPagina,
        VerMaisDisponivel,
        Carregando,
        SemInternet,
        Erro
    }
}
