/*
 * Reads additional addresses through the shared SQLite connection in MobileBD.bd.database,
 * filtering by ClienteID in the query and returning an empty list when the customer has none.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Clientes.Enderecos;
using Core.Contatos;
using Core.Infraestrutura.Database;
using SQLite;

namespace Core.Clientes.Enderecos
{
    public class EnderecoAdicionalGatewaySQLite : IEnderecoAdicionalGateway
    {
        public List<EnderecoAdicional> ObterEnderecosAdicionaisPorClienteId(int clienteId)
        {
            return MobileBD.bd.database.Table<EnderecoAdicional>()
                .Where(x => x.ClienteID == clienteId)
                .ToList();
        }
    }
}
