/*
 * Reads the undeleted price-table rows of one staff member and account from the mobile database,
 * per representada. It then turns them into a list of table IDs, with 0 where a row has no table.
 */
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Database;
using System.Collections.Generic;
using System.Linq;

namespace Core.Colaboradores
{
    public class ColaboradorTabelaPrecoSQLiteGateway : IColaboradorTabelaPrecoGateway
    {
        private int colaboradorID;
        private int contaID;

        public ColaboradorTabelaPrecoSQLiteGateway(int colaboradorID, int contaID)
        {
            this.colaboradorID = colaboradorID;
            this.contaID = contaID;        
        }

        /// <summary>
        /// Example: rows with TabelaID 5 and null give [5, 0]. Duplicates are kept, and no matching
        /// rows give an empty list.
        /// </summary>
        public List<int> BuscarIDsDasTabelasRestringidas(int representadaID)
        {
            return ExtrairIDsDasTabelasDePreco(Buscar(representadaID));
        }

        public List<IColaboradorTabelaPreco> Buscar(int representadaID)
        {
            var tabelas = MobileBD.bd.database.Table<ColaboradorTabelaPreco>()
                                              .Where(t => t.Excluido == false &&
                                                     t.RepresentadaID == representadaID &&
                                                     t.EmpresaID == contaID &&
                                                     t.ColaboradorID == colaboradorID)
                                              .ToList<IColaboradorTabelaPreco>();

            // Rows without a TabelaID get ID 0 on the returned objects only; nothing is saved
            // here.
            foreach (IColaboradorTabelaPreco item in tabelas)
            {
                if (!item.TabelaID.HasValue)
                {
                    item.ID = 0;
                }
            }

            return tabelas;
        }

        public List<int> ExtrairIDsDasTabelasDePreco(List<IColaboradorTabelaPreco> colaboradorTabelasDePreco)
        {
            var tabelaPrecoIDs = new List<int>();
            foreach (IColaboradorTabelaPreco tabela in colaboradorTabelasDePreco)
            {
                // Null becomes 0, so a 0 in the result stands for a row without a price table.
                tabelaPrecoIDs.Add(!tabela.TabelaID.HasValue ? 0 : tabela.TabelaID.Value);
            }
            return tabelaPrecoIDs;
        }
    }
}
