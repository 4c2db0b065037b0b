/*
 * Static Make that ParseFiltro calls by reflection to build an AND filter.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class EFiltroFactory
    {
        public static EFiltro Make(Filtro esquerda, Filtro direita) => new EFiltro(esquerda, direita);
    }
}
