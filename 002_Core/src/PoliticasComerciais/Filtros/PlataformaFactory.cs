/*
 * Creates a platform filter from a set of platform identifiers.
 */
using System.Collections.Generic;

namespace Core.PoliticasComerciais.Filtros
{
    public class PlataformaFactory
    {
        public static Plataforma Make(HashSet<string> plataformas)
        {
            return new Plataforma(plataformas);
        }
    }
}
