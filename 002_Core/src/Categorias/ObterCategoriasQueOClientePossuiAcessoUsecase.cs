/*
 * Works out which categories of a represented company a client may access. Every category is
 * returned when no client is given, when the plan does not turn on per-client categories, or when
 * the client has no links. Otherwise the result is the linked categories plus all their
 * descendants, with no repeated IDs.
 */
using Core.Administrativo;
using System.Collections.Generic;
using System.Linq;
using Core.Infraestrutura;

namespace Core.Categorias
{
    public class ObterCategoriasQueOClientePossuiAcessoUsecase
    {
        private readonly ICategoriaGateway _categoriaGateway;
        private readonly ICategoriaClienteGateway _categoriaClienteGateway;

        public ObterCategoriasQueOClientePossuiAcessoUsecase(ICategoriaGateway categoriaGateway, ICategoriaClienteGateway categoriaClienteGateway)
        {
            _categoriaGateway = categoriaGateway;
            _categoriaClienteGateway = categoriaClienteGateway;
        }

        public IEnumerable<ICategoria> Executar(string plano, int clienteId, int representadaId)
        {
            // With no represented company nothing is returned, and no gateway is queried.
            if (representadaId == 0)
            {
                return new ICategoria[0];
            }

            var configuracoes = new PermissaoEntity(plano);
            var todasAsCategorias = _categoriaGateway.ObterTodasAsCategorias(representadaId).ToList();

            if (clienteId == 0)
                return todasAsCategorias;

            if (!configuracoes.CategoriaPorCliente)
                return todasAsCategorias;

            var vinculos = _categoriaClienteGateway.BuscarVinculosDeCategoriaPorCliente(clienteId, representadaId).ToList();

            if (!vinculos.Any())
                return todasAsCategorias;

            var categoriasVinculadas = FiltrarCategoriasVinculadasAoCliente(todasAsCategorias, vinculos);
            var categoriasFilhas = FiltrarCategoriasFilhas(todasAsCategorias, categoriasVinculadas);

            // A linked category can also be a descendant of another linked one, so Distinct by ID
            // drops the repeat.
            return categoriasVinculadas.Concat(categoriasFilhas).Distinct(new ComparadorDeCategoriaPorId());
        }

        private List<ICategoria> FiltrarCategoriasVinculadasAoCliente(List<ICategoria> todasAsCategorias, List<ICategoriaCliente> vinculos)
        {
            var idsDosVinculos = vinculos.Select(a => a.CategoriaID);
            return todasAsCategorias
                .FindAll(categoria => idsDosVinculos.Contains(categoria.ID));
        }

        /// <summary>
        /// Collects descendants one level per call. For example, parents [1] with 2 under 1 and 3
        /// under 2 give [2], then [3], and end at [2, 3]. GetValueOrDefault maps a root's missing
        /// parent to 0, so a root matches only a parent whose ID is 0.
        /// </summary>
        List<ICategoria> FiltrarCategoriasFilhas(List<ICategoria> todasAsCategorias, List<ICategoria> pais)
        {
            var idsDosPais = pais.Select(c => c.ID);
            var primeirasFilhas = todasAsCategorias.FindAll(c => idsDosPais.Contains(c.CategoriaPaiID.GetValueOrDefault()));
            if (primeirasFilhas.None()) return new List<ICategoria>();

            var demaisFilhas = FiltrarCategoriasFilhas(todasAsCategorias, primeirasFilhas);
            return primeirasFilhas.Concat(demaisFilhas).ToList();
        }
    }
}
