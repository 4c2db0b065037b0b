/*
 * Builds the category filter used when listing products. The result is one of four cases: no
 * category, all categories, all categories the client may access, or one selected category with
 * every descendant. When the plan enables per-client categories and the client has category links,
 * the selection is intersected with the client's permitted categories. Executar sets the permissao
 * and todasAsCategorias fields on each call, and the helper methods read them.
 * DeveValidarAcessoACategorias replaces obterCategoriasConsiderandoPermissoesDoCliente only when
 * it returns true, so that field must be read only after that call has succeeded.
 */
using Core.Administrativo;
using System.Collections.Generic;
using System.Linq;

namespace Core.Categorias
{
    public class ObterFiltroDeCategoriasParaProdutos
    {
        readonly ICategoriaGateway categoriaGateway;
        readonly ICategoriaClienteGateway categoriaClienteGateway;
        /// <summary>
        /// Assigned only inside DeveValidarAcessoACategorias, and it is built from that call's
        /// todasAsCategorias.
        /// </summary>
        public ObterCategoriasConsiderandoPermissoesDoCliente obterCategoriasConsiderandoPermissoesDoCliente;
        /// <summary>
        /// Overwritten at the start of every Executar call and searched by ObterSubcategorias.
        /// </summary>
        IEnumerable<ICategoria> todasAsCategorias;
        PermissaoEntity permissao;

        public ObterFiltroDeCategoriasParaProdutos(ICategoriaGateway categoriaGateway, ICategoriaClienteGateway categoriaClienteGateway)
        {
            this.categoriaGateway = categoriaGateway;
            this.categoriaClienteGateway = categoriaClienteGateway;
        }

        public virtual FiltroDeCategorias Executar(string plano, int clienteID, int representadaID, FiltroCategoria filtroDeCategoria = FiltroCategoria.Todas, int? categoriaID = null)
        {
            permissao = new PermissaoEntity(plano);
            todasAsCategorias = categoriaGateway.ObterTodasAsCategorias(representadaID);

            // Without an id, SemCategoria yields a filter with no id list. With an id, it falls
            // through to the selected-category path.
            if (filtroDeCategoria == FiltroCategoria.SemCategoria && !categoriaID.HasValue)
            {
                return new FiltroDeCategorias(FiltroCategoria.SemCategoria, null);
            }

            if (filtroDeCategoria == FiltroCategoria.Todas)
            {
                if (DeveValidarAcessoACategorias(clienteID, representadaID))
                {
                    var listaDeIdsDeCategorias = obterCategoriasConsiderandoPermissoesDoCliente
                        .Executar(clienteID, representadaID)
                        .Select(c => c.ID);

                    return new FiltroDeCategorias(FiltroCategoria.TodasComAcesso, listaDeIdsDeCategorias);
                }
                else
                {
                    return new FiltroDeCategorias(FiltroCategoria.Todas, null);
                }
            }

            // Reached for any filter other than Todas, or for SemCategoria with an id. categoriaID
            // must have a value here, because .Value throws InvalidOperationException on null.
            var idDasCategoriasSelecionadasEDasSubcategorias = ObterRecursivamenteAsSubcategoriasDa(categoriaID.Value);

            if (DeveValidarAcessoACategorias(clienteID, representadaID))
            {
                var idDasCategoriasQueOCliente_PODE_acessar = obterCategoriasConsiderandoPermissoesDoCliente
                .Executar(clienteID, representadaID)
                .Select(c => c.ID);

                // Intersect yields each id once. For example, if category 10 has children 11 and
                // 12 and the client may access {11, 20}, the result is {11}.
                var listaDeIdsDeCategorias = idDasCategoriasSelecionadasEDasSubcategorias.Intersect(idDasCategoriasQueOCliente_PODE_acessar);

                return new FiltroDeCategorias(FiltroCategoria.CategoriasSelecionadas, listaDeIdsDeCategorias);
            }
            else
            {
                return new FiltroDeCategorias(FiltroCategoria.CategoriasSelecionadas, idDasCategoriasSelecionadasEDasSubcategorias);
            }
        }

        /// <summary>
        /// Depth-first and parent first. If 11 and 12 are children of 10 and 13 is a child of 11,
        /// the result is [10, 11, 13, 12]. The children come from the in-memory list, not from new
        /// gateway calls.
        /// </summary>
        List<int> ObterRecursivamenteAsSubcategoriasDa(int categoriaID)
        {
            var subcategorias = ObterSubcategorias(categoriaID);
            var lista = new List<int> { categoriaID };

            foreach (var subcategoria in subcategorias)
            {
                lista.AddRange(ObterRecursivamenteAsSubcategoriasDa(subcategoria.ID));
            }

            return lista;
        }

        /// <summary>
        /// Scans the whole todasAsCategorias list on each call.
        /// </summary>
        List<ICategoria> ObterSubcategorias(int categoriaId)
        {
            return todasAsCategorias
                .Where(c => c.CategoriaPaiID == categoriaId)
                .ToList();
        }

        bool DeveValidarAcessoACategorias(int clienteID, int representadaID)
        {
            // Access is restricted only when the plan flag is on and the client has at least one
            // category link. Otherwise every category is allowed.
            if (permissao.CategoriaPorCliente)
            {
                var vinculosDeCategoriasPorCliente = categoriaClienteGateway.BuscarVinculosDeCategoriaPorCliente(clienteID, representadaID);

                if (vinculosDeCategoriasPorCliente.Any())
                {
                    obterCategoriasConsiderandoPermissoesDoCliente = new ObterCategoriasConsiderandoPermissoesDoCliente(todasAsCategorias, vinculosDeCategoriasPorCliente);
                    return true;
                }
            }
            return false;
        }
    }
}
