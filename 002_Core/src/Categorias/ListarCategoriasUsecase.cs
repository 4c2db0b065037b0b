/*
 * Lists the categories a client may see together with every ancestor of them, so the result can be
 * shown as a complete tree. Access comes from ObterCategoriasQueOClientePossuiAcessoUsecase. The
 * gateway's full list supplies the parents, which are added one level at a time until no parent is
 * missing.
 */
using Core.Infraestrutura;
using System.Collections.Generic;
using System.Linq;

namespace Core.Categorias
{
    public class ListarCategoriasUsecase
    {
        private readonly ObterCategoriasQueOClientePossuiAcessoUsecase _obterCategoriasQueOClientePossuiAcessoUsecase;
        private readonly ICategoriaGateway _categoriaGateway;

        public ListarCategoriasUsecase(ObterCategoriasQueOClientePossuiAcessoUsecase obterCategoriasQueOClientePossuiAcessoUsecase, ICategoriaGateway categoriaGateway)
        {
            _obterCategoriasQueOClientePossuiAcessoUsecase = obterCategoriasQueOClientePossuiAcessoUsecase;
            _categoriaGateway = categoriaGateway;
        }

        public List<ICategoria> Executar(string plano, int clienteId, int representadaId)
        {
            IEnumerable<ICategoria> categoriasQueOClientePossuiAcesso = _obterCategoriasQueOClientePossuiAcessoUsecase.Executar(plano, clienteId, representadaId);
            IEnumerable<ICategoria> todasAsCategorias = _categoriaGateway.ObterTodasAsCategorias(representadaId);

            // Distinct by ID removes repeated categories and keeps the first occurrence of each.
            return IncluirCategoriasPais(todasAsCategorias.ToList(), categoriasQueOClientePossuiAcesso.ToList())
                .Distinct(new ComparadorDeCategoriaPorId()).ToList();
        }

        /// <summary>
        /// Example: with accessible [5], where 5 is under 3 and 3 is under 1, the first round adds
        /// 3 and the second adds 1. The third round finds no missing parent and returns [5, 3, 1].
        /// </summary>
        private List<ICategoria> IncluirCategoriasPais(List<ICategoria> todasAsCategorias, List<ICategoria> categoriasAcessiveis)
        {
            var idsDosPais = ObterIdsDasCategoriasPaiQueOClienteNaoPossuiAcesso(categoriasAcessiveis);
            if (idsDosPais.None()) return categoriasAcessiveis;

            // Parents absent from all categories are dropped; when none can be added, the recursion stops.
            var categoriasPais = todasAsCategorias.Where(a => idsDosPais.Contains(a.ID)).ToList();
            if (!categoriasPais.Any()) return categoriasAcessiveis;
            return IncluirCategoriasPais(todasAsCategorias, categoriasAcessiveis.Concat(categoriasPais).ToList());
        }

        /// <summary>
        /// Returns the parent IDs that the given categories point to but that are not among them.
        /// The same parent ID may appear more than once.
        /// </summary>
        private List<int> ObterIdsDasCategoriasPaiQueOClienteNaoPossuiAcesso(List<ICategoria> categoriasQueOClientePossuiAcesso)
        {
            var idsDasCategorias = categoriasQueOClientePossuiAcesso.Select(a => a.ID).ToList();
            return categoriasQueOClientePossuiAcesso
                .Where(c => c.CategoriaPaiID != null)
                .Select(c => c.CategoriaPaiID.Value)
                .ToList()
                .Where(a => !idsDasCategorias.Contains(a))
                .ToList();
        }
    }
}
