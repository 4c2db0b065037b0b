/*
 * Treats two categories as equal when their IDs match, so Distinct keeps the first category seen
 * for each ID.
 */
using System.Collections.Generic;

namespace Core.Categorias
{
    public class ComparadorDeCategoriaPorId : IEqualityComparer<ICategoria>
    {
        public bool Equals(ICategoria x, ICategoria y)
        {
            return x?.ID == y?.ID;
        }

        public int GetHashCode(ICategoria obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
