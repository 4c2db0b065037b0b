/*
 * Holds the outcome of a product filter together with the product ids it was built from. It turns
 * those ids into product names only when Apresentar is called, through the lookup delegate passed
 * in by the caller.
 */
using Core.Produtos;
using System.Collections.Generic;
using System.Linq;
using static Core.PoliticasComerciais.Filtros.ProdutoAvaliado;

namespace Core.PoliticasComerciais.Filtros
{
    public class ProdutoAvaliado : FiltroAvaliado 
    {
        public const string Nomes = "nomes";
        readonly HashSet<int> _ids;

        public delegate IEnumerable<IProduto> BuscarProdutosPorListaDeID(IEnumerable<int> ids);

        readonly BuscarProdutosPorListaDeID _buscarProdutosPorListaDeID;

        public ProdutoAvaliado(Filtro filtro, bool satisfeito, HashSet<int> ids,
                               BuscarProdutosPorListaDeID buscarProdutosPorListaDeID) : base(filtro, satisfeito, false)
        {
            _ids = ids;
            _buscarProdutosPorListaDeID = buscarProdutosPorListaDeID;
        }

        public override IDictionary<string, object> Apresentar()
        {
            // The lookup runs on every Apresentar call rather than in the constructor, so each
            // presentation queries again.
            var produtos = _buscarProdutosPorListaDeID(_ids);

            return new Dictionary<string, object>
            {
                { Nomes, produtos.Select(prod => prod.Nome) }
            };
        }
    }
}
