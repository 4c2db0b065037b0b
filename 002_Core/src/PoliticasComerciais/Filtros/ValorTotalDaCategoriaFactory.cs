/*
 * Builds a category-total filter for one represented company, taking the working company from the
 * session to create both the category lookup use case and the SQLite category gateway.
 */
using Core.Categorias;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.Filtros;
using Core.PoliticasComerciais.Gateway;
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public static class ValorTotalDaCategoriaFactory
    {
        public static ValorTotalDaCategoria Make(IEnumerable<int> ids, int representadaId, decimal? minimo = null, decimal? maximo = null)
        {
            int empresaTrabalho = Sessao.sessao.EmpresaLogada.ID;

            // Both dependencies use the session company, while representadaId is passed on
            // unchanged to the filter, which uses it for its own category queries.
            ObterTodasAsCategoriasAPartirDoPaiUsecase obterTodasAsCategoriasAPartirDoPaiUsecase = ObterTodasAsCategoriasAPartirDoPaiUsecaseFactory.Make(empresaTrabalho);
            ICategoriaGateway categoriaGateway = CategoriaGatewaySQLiteFactory.Make(empresaTrabalho);
            return new ValorTotalDaCategoria(ids, representadaId, obterTodasAsCategoriasAPartirDoPaiUsecase, categoriaGateway, minimo, maximo);
        }
    }
}
