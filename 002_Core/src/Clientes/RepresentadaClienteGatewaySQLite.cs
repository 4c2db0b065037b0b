/*
 * Decides access from a client's non-deleted links. A client with no links is unrestricted.
 * Otherwise a link must match both the representada and the account. The first query ignores the
 * account, so links held only in other accounts still restrict the client.
 */
using Core.Infraestrutura.Database;
using Core.Representadas;
using System.Linq;


namespace Core.Clientes
{
    public class RepresentadaClienteGatewaySQLite : IRepresentadaClienteGateway
    {
        private readonly int contaID;

        public RepresentadaClienteGatewaySQLite(int contaID)
        {
            this.contaID = contaID;
        }

        public bool TemAcesso(int clienteID, int representadaID)
        {
            var registros = MobileBD.bd.database
               .Table<RepresentadaCliente>()
               .Where(t => t.Excluido == false && t.ClienteID == clienteID);

            if (registros.Any())
                return registros.Where(v => v.RepresentadaID == representadaID && v.EmpresaID == contaID).Any();

            return true;
        }
    }
}
