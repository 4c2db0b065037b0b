/*
 * Contract answering whether a client has access to a representada.
 */
namespace Core.Representadas
{
    public interface IRepresentadaClienteGateway
    {
        bool TemAcesso(int clienteID, int representadaID);
    }
}
