/*
 * Builds a Categoria filter whose gateway is bound to the company of the current logged-in
 * session.
 */
using Core.Categorias;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class CategoriaFactory
    {
        public static Categoria Make(HashSet<int> ids, int representadaId)
        {
            return new Categoria(
                ids,
                representadaId,
                CategoriaGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID));
        }
    }
}
