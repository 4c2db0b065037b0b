/*
 * A filter with no overrides, so it never matches; ParseFiltro returns it for unknown filter
 * types.
 */
namespace Core.PoliticasComerciais.Filtros
{
    public class FiltroFalso : Filtro
    {
    }
}
