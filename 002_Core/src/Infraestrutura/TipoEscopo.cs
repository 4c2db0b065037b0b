/*
 * Scope: none (0) or per item (1); zero is the default.
 */
namespace Core.Infraestrutura
{
    public enum TipoEscopo
    {
        Nenhum = 0,
        Item = 1
    }
}
