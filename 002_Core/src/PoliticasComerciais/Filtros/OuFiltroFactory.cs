/*
 * Static Make that ParseFiltro calls by reflection to build an OR filter.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class OuFiltroFactory
    {
        public static OuFiltro Make(Filtro esquerda, Filtro direita) => new OuFiltro(esquerda, direita);
    }
}
