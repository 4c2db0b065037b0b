/*
 * Looks up one client block reason by its ID.
 */
namespace Core.Clientes.MotivoBloqueio
{
    public interface IMotivoBloqueioClienteGateway
    {
        MotivoBloqueioCliente ObterMotivoBloqueioPorId(int id);
    }
}
