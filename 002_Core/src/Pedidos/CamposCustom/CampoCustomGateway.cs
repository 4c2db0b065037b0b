/*
 * Loads a company's custom fields from the local SQLite database with their list options attached,
 * optionally split by the ListaMultipla flag alone. Every call queries the database again and
 * returns fresh objects.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura.Database;

namespace Core.Pedidos.CamposCustom
{
    public class CampoCustomGateway
    {
        public IEnumerable<CampoCustom> ObterCamposCustomDeValorUnico(int empresaId)
        {
            return ObterCamposCustom(empresaId)
                .Where(c => !c.ListaMultipla);
        }

        public IEnumerable<CampoCustom> ObterCamposCustomDeValorMultiplo(int empresaId)
        {
            return ObterCamposCustom(empresaId)
                .Where(c => c.ListaMultipla);
        }

        public IEnumerable<CampoCustom> ObterCamposCustom(
            int empresaId)
        {
            // The company filter and ordering run in SQLite; AsEnumerable moves the type check
            // into memory because TipoEhSuportado cannot be translated to SQL.
            var campos = MobileBD.bd
                .database.Table<CampoCustom>().Where(c => c.EmpresaID == empresaId)
                .OrderBy(c => c.Nome)
                .AsEnumerable()
                .Where(c => CampoCustomEntity.TipoEhSuportado(c.Tipo))
                .ToList();

            foreach (var campoCustom in campos)
            {
                // One extra query per field fills Itens, which CampoCustom's list logic needs.
                campoCustom.Itens = CarregarItens(empresaId, campoCustom.ID);
            }

            return campos;
        }

        private List<CampoCustomItemLista> CarregarItens(int empresaId, int campoCustomId)
        {
            return MobileBD.bd.database.Table<CampoCustomItemLista>()
                .Where(c => c.EmpresaId == empresaId && c.CampoCustomId == campoCustomId)
                .OrderBy(c => c.Ordem)
                .ThenBy(c => c.ID)
                .ToList();
        }
    }
}
