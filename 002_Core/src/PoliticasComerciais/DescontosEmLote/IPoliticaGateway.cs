/*
 * Queries policies; every filter is optional, with flags defaulting to false and representadaID to
 * null.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IPoliticaGateway
    {
        IEnumerable<IPolitica> ConsultarPoliticas(bool apenasEmDestaque = false, bool apenasEmPromocao = false, bool apenasAtivas = false, int? representadaID = null);
    }
}
