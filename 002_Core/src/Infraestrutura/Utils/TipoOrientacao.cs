/*
 * Screen orientation kinds; Portrait is value 0 and so is the default value.
 */
namespace Core.Infraestrutura.Utils
{
    public enum TipoOrientacao
    {
        Portrait,
        Landscape,
        Unknown
    }
}
