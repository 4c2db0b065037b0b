using Core.Infraestrutura.Database;
using System.Linq;
using System.Collections.Generic;

namespace Core.TabelasDePreco
{
    public class TabelaPrecoGatewaySQLite : Gateway<TabelaPreco>, ITabelaPrecoGateway
    {
        private readonly int _contaID;

        public TabelaPrecoGatewaySQLite(int contaID)
        {
            _contaID = contaID;
        }

        public IEnumerable<ITabelaPreco> BuscarAtivas(int representadaID)
        {
            // Result is sorted by name, then the default table is put in front, so it is always
            // first.
            var listaAtivas = ObterConexao().Table<TabelaPreco>()
                .Where(t => t.Excluido == false && t.RepresentadaID == representadaID && t.EmpresaID == _contaID)
                .OrderBy(t => t.Nome)
                .ToList();

            // TabelaPreco.ID válidos são maiores que 0, então não vai dar problema de ter outro ID com o valor 0
            // A tabela padrão vai ser sempre a primeira, mesmo que ordenada por nome - vai que alguém quer dar o nome de
            // "Tabela Padrão" a uma tabela de preço...
            var listaComTabelaPadrao = new List<TabelaPreco>() { new TabelaPreco.TabelaPadrao() };
            listaComTabelaPadrao.AddRange(listaAtivas);

            return listaComTabelaPadrao;
        }

        public IEnumerable<ITabelaPreco> BuscarTodasAsTabelas(int representadaId)
        {
            // Unlike BuscarAtivas, includes deleted tables and leaves out the default table.
            return ObterConexao().Table<TabelaPreco>().Where(t => t.EmpresaID == _contaID && t.RepresentadaID == representadaId).OrderBy(t => t.Nome).ToList();
        }

        public ITabelaPreco ObterPorID(int ID)
        {
            // Id 0 is answered without the database, since it has no row.
            if (ID == TabelaPreco.ID_TABELA_PRECO_PADRAO)
                return new TabelaPreco.TabelaPadrao();

            return Obter(t => t.ID == ID);
        }

        /// <summary>
        /// Deleted tables are dropped even when their id is requested; id 0 gives the default table,
        /// as in ObterPorID.
        /// </summary>
        public IEnumerable<ITabelaPreco> BuscarTabelasDePrecoPorListaDeIds(int representadaId, IEnumerable<int> ids)
        {
            var listaDeIds = ids.ToList();
            var tabelas = new List<TabelaPreco>();

            if (listaDeIds.Contains(TabelaPreco.ID_TABELA_PRECO_PADRAO))
                tabelas.Add(new TabelaPreco.TabelaPadrao());

            tabelas.AddRange(ObterConexao().Table<TabelaPreco>()
                .Where(t => t.Excluido == false && t.RepresentadaID == representadaId && t.EmpresaID == _contaID)
                .Where(t => listaDeIds.Contains(t.ID))
                .OrderBy(t => t.Nome)
                .ToList());

            return tabelas;
        }
    }
}
