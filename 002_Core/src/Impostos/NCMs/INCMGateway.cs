/*
 * Returns the NCM code text for a stored NCM ID.
 */
namespace Core.Impostos.NCMs
{
    public interface INCMGateway
    {
        string ObterCodigoNCMPorID(int ncmID);
    }
}
