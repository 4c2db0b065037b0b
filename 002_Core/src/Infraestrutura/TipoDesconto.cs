/*
 * Discount type: none (0) or percentage (1); zero is the default.
 */
namespace Core.Infraestrutura
{
    public enum TipoDesconto
    {
        Nenhum = 0,
        Percentual = 1
    }
}
