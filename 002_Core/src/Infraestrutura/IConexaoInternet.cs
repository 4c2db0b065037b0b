/*
 * Answers whether the device currently has an internet connection.
 */
namespace Core.Infraestrutura
{
    public interface IConexaoInternet
    {
        bool PossuiConexaoInternet();
    }
}
