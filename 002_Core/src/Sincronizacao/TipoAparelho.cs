/*
 * Device kinds with explicit values: Windows 0, Tablet 1, Smartphone 2.
 */
namespace Core.Sincronizacao
{
    public enum TipoAparelho
    {
        Windows = 0,
        Tablet = 1,
        Smartphone = 2,
    }
}
