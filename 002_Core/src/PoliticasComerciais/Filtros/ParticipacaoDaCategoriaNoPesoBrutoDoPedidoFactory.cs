/*
 * Creates a category-share-of-gross-weight filter for the company currently logged into the
 * session. That company's ID picks the subcategory use case and the SQLite category gateway.
 */
using System.Collections.Generic;
using Core.Categorias;
using Core.Infraestrutura.Utils;
using static Core.Infraestrutura.Utils.Sessao;

namespace Core.PoliticasComerciais.Filtros
{
    public static class ParticipacaoDaCategoriaNoPesoBrutoDoPedidoFactory
    {
        public static ParticipacaoDaCategoriaNoPesoBrutoDoPedido Make(IEnumerable<int> ids, int representadaId,
            decimal? minimo = null, decimal? maximo = null)
        {
            var empresaUsuarioId = sessao.EmpresaLogada.ID;
            var obterTodasAsCategoriasAPartirDoPaiUsecase =
                ObterTodasAsCategoriasAPartirDoPaiUsecaseFactory.Make(empresaUsuarioId);
            var categoriaGateway = CategoriaGatewaySQLiteFactory.Make(empresaUsuarioId);
            // The lookup delegate captures representadaId and the gateway, so the evaluated result
            // can later resolve names from IDs alone.
            return new ParticipacaoDaCategoriaNoPesoBrutoDoPedido(ids, representadaId,
                obterTodasAsCategoriasAPartirDoPaiUsecase,
                (listaDeIds) => categoriaGateway.BuscarCategoriasPorListaDeIds(representadaId, listaDeIds), minimo,
                maximo);
        }
    }
}
