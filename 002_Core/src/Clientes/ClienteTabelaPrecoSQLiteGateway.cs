/*
 * Resolves which price tables a client may use for a represented company. It reads the non-deleted
 * link rows for the client, representada and the account given at construction, and turns them
 * into table IDs. A null table becomes 0. Those IDs are then matched against the active tables
 * from ITabelaPrecoGateway.
 */
using Core.Infraestrutura.Database;
using Core.TabelasDePreco;
using System.Collections.Generic;
using System.Linq;

namespace Core.Clientes
{
    public class ClienteTabelaPrecoSQLiteGateway : IClienteTabelaPrecoGateway
    {
        private int contaID;
        private readonly ITabelaPrecoGateway tabelaPrecoGateway;

        public ClienteTabelaPrecoSQLiteGateway(ITabelaPrecoGateway tabelaPrecoGateway, int contaID)
        {
            this.tabelaPrecoGateway = tabelaPrecoGateway;
            this.contaID = contaID;
        }

        /// <summary>
        /// True when any link row has a null table, since ExtrairIDsDasTabelasDePreco maps null to
        /// 0.
        /// </summary>
        public bool HasVinculoATabelaPadrao(int clienteID, int representadaID)
        {
            return BuscarIDsDasTabelasDePreco(clienteID, representadaID)
                .Contains(0);
        }

        /// <summary>
        /// Results follow the order of BuscarAtivas, keeping only tables whose ID appears among the
        /// link IDs. A 0 marker therefore contributes a table only if an active table has ID 0.
        /// </summary>
        public List<ITabelaPreco> BuscarTabelasDePreco(int clienteID, int representadaID)
        {
            var ids = BuscarIDsDasTabelasDePreco(clienteID, representadaID);

            return tabelaPrecoGateway
                .BuscarAtivas(representadaID)
                .Where(tabela => ids.Contains(tabela.ID))
                .ToList();
        }

        public List<int> BuscarIDsDasTabelasDePreco(int clienteID, int representadaID)
        {
            var tabelasDePreco = Buscar(clienteID, representadaID);

            return ExtrairIDsDasTabelasDePreco(tabelasDePreco);
        }

        public List<IClienteTabelaPreco> Buscar(int clienteID, int representadaID)
        {
            // Queries the shared MobileBD database and skips deleted rows. All four filters must
            // hold.
            return MobileBD.bd.database.Table<ClienteTabelaPreco>()
                .Where(t => t.Excluido == false && t.RepresentadaID == representadaID && t.EmpresaID == contaID && t.ClienteID == clienteID)
                .ToList<IClienteTabelaPreco>();
        }

        private List<int> ExtrairIDsDasTabelasDePreco(List<IClienteTabelaPreco> clienteTabelasDePreco)
        {
            List<int> listaRetorno = new List<int>();

            foreach (var tabelaPreco in clienteTabelasDePreco)
            {
                // For rows with tables 5 and null, the result is [5, 0]. Duplicates are kept.
                if (tabelaPreco.TabelaPrecoID == null)
                {
                    listaRetorno.Add(0);
                    continue;
                }
                listaRetorno.Add(tabelaPreco.TabelaPrecoID.Value);
            }

            return listaRetorno;
        }
    }
}
