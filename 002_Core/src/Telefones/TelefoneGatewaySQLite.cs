/*
 * Reads a client's phone numbers from the shared SQLite connection, one string per row ordered by
 * ID, with the client ID bound as a parameter.
 */
using System.Collections.Generic;
using Core.Infraestrutura.Database;

namespace Core.Telefones
{
    public class TelefoneGatewaySQLite : ITelefoneGateway
    {
        public List<string> ObterTelefonesPorClienteId(int clienteId)
        {
            return MobileBD.bd.database.QueryScalars<string>(@"SELECT numero
                                   FROM vendas_telefone
                                  WHERE cliente_id = ?
                               ORDER BY id", clienteId);
        }
    }
}
