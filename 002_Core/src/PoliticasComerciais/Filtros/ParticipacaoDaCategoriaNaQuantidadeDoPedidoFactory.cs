/*
 * Builds a category-share-of-quantity filter tied to the company logged into the session. That
 * company's ID selects both the subcategory use case and the SQLite category gateway.
 */
using System.Collections.Generic;
using Core.Categorias;
using Core.Infraestrutura.Utils;
using static Core.Infraestrutura.Utils.Sessao;

namespace Core.PoliticasComerciais.Filtros
{
    public static class ParticipacaoDaCategoriaNaQuantidadeDoPedidoFactory
    {
        public static ParticipacaoDaCategoriaNaQuantidadeDoPedido Make(IEnumerable<int> ids, int representadaId,
            decimal? minimo = null, decimal? maximo = null)
        {
            var empresaUsuarioId = sessao.EmpresaLogada.ID;
            var obterTodasAsCategoriasAPartirDoPaiUsecase =
                ObterTodasAsCategoriasAPartirDoPaiUsecaseFactory.Make(empresaUsuarioId);
            var categoriaGateway = CategoriaGatewaySQLiteFactory.Make(empresaUsuarioId);
            // The lambda captures representadaId, so later name lookups pass only the list of
            // category IDs.
            return new ParticipacaoDaCategoriaNaQuantidadeDoPedido(ids, representadaId,
                obterTodasAsCategoriasAPartirDoPaiUsecase,
                (listaDeIds) => categoriaGateway.BuscarCategoriasPorListaDeIds(representadaId, listaDeIds), minimo,
                maximo);
        }
    }
}
