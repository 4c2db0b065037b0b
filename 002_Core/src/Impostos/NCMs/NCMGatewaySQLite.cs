/*
 * Returns the Codigo of the NCM row with the given id, or null when no row matches.
 */
using Core.Infraestrutura.Database;

namespace Core.Impostos.NCMs
{
    public class NCMGatewaySQLite : INCMGateway
    {
        public string ObterCodigoNCMPorID(int ncmID)
        {
            return MobileBD.bd.database.Table<NCM>().Where(item => item.ID == ncmID).FirstOrDefault()?.Codigo;
        }
    }
}
