/*
 * Creates a Regiao filter from a set of region names.
 */
using System.Collections.Generic;


namespace Core.PoliticasComerciais.Filtros
{
    public class RegiaoFactory
    {
        static public Regiao Make(HashSet<string> regioes)
        {
            return new Regiao(regioes);
        }
    } 

}
