/*
 * Contract loading a route-scheduling Recorrencia by its id.
 */
namespace Core.Roteirizacao.Gateways
{
    public interface IRecorrenciaGateway
    {
        Recorrencia ObterPorId(int recorrenciaId);
    }
}
