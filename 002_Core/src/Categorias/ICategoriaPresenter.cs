/*
 * Output port that receives a sequence of categories for display.
 */
using System.Collections.Generic;

namespace Core.Categorias
{
    public interface ICategoriaPresenter
    {
        void ApresentarCategorias(IEnumerable<ICategoria> categorias);
    }
}
