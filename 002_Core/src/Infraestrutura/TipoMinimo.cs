/*
 * Minimum type with only Nenhum defined, valued zero, which is also the default.
 */
namespace Core.Infraestrutura
{
    public enum TipoMinimo
    {
        Nenhum = 0
    }
}
