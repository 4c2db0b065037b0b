/*
 * Title text shown for a policy rule filter.
 */
namespace Core.PoliticasComerciais
{
    public interface IPoliticaRegraFiltroViewModel
    {
        string Titulo { get; }
    }
}
