/*
 * Builds a Produto from a set of ids, wiring it to the lookup method of a SQLite product gateway
 * for the company logged into the current session.
 */
using System.Collections.Generic;
using static Core.PoliticasComerciais.Filtros.ProdutoAvaliado;
using Core.Produtos;
using Core.Infraestrutura.Utils;

namespace Core.PoliticasComerciais.Filtros
{
    public class ProdutoFactory
    {
        static public Produto Make(HashSet<int> ids)
        {
            IProdutoGateway gateway = ProdutoGatewaySQLiteFactory.Make(Sessao.sessao.EmpresaLogada.ID);
            return new Produto(ids, gateway.BuscarProdutosPorID);
        }
    }
}
