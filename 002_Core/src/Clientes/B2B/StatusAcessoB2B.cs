/*
 * Result of a B2B access attempt; zero, the default, is the connection error case.
 */
namespace Core.Clientes.B2B
{
    public enum StatusAcessoB2B
    {
        ErroConexao = 0,
        Sucesso = 1,
        Fracasso = 2
    }
}
