/*
 * Loads a client by ID through a gateway that is built anew on each call.
 */
namespace Core.Clientes
{
    public static class ClienteService
    {
        public static Cliente ObterCliente(int clienteId)
        {
            return ClienteGatewaySQLiteFactory.Make().ObterPorID(clienteId);            
        }
    }
}
