/*
 * Makes a category-share-of-value filter bound to the session's logged-in company. That company's
 * ID chooses the subcategory use case and the SQLite category gateway.
 */
using System.Collections.Generic;
using Core.Categorias;
using Core.Infraestrutura.Utils;
using static Core.Infraestrutura.Utils.Sessao;

namespace Core.PoliticasComerciais.Filtros
{
    public static class ParticipacaoDaCategoriaNoValorDoPedidoFactory
    {
        public static ParticipacaoDaCategoriaNoValorDoPedido Make(IEnumerable<int> ids, int representadaId,
            decimal? minimo = null, decimal? maximo = null)
        {
            var empresaUsuarioId = sessao.EmpresaLogada.ID;
            var obterTodasAsCategoriasAPartirDoPaiUsecase =
                ObterTodasAsCategoriasAPartirDoPaiUsecaseFactory.Make(empresaUsuarioId);
            var categoriaGateway = CategoriaGatewaySQLiteFactory.Make(empresaUsuarioId);
            // representadaId is captured in the lookup lambda, so callers of the delegate supply
            // only the category IDs.
            return new ParticipacaoDaCategoriaNoValorDoPedido(ids, representadaId,
                obterTodasAsCategoriasAPartirDoPaiUsecase,
                (listaDeIds) => categoriaGateway.BuscarCategoriasPorListaDeIds(representadaId, listaDeIds), minimo,
                maximo);
        }
    }
}
