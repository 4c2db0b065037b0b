/*
 * Summary of a client's open titles; zero, the default, means none.
 */
namespace Core.Clientes.Titulos
{
    public enum StatusTitulosAbertosDoCliente
    {
        NaoPossuiTitulos = 0,
        PossuiTitulosAbertos = 1,
        PossuiTitulosVencidos = 2
    }
}
