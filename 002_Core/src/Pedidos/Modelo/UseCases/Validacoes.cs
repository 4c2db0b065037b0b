/*
 * Names validations for order model use cases; ValidarMultiplo is its single member.
 */
namespace Core.Pedidos.Modelo.UseCases
{
    public enum Validacoes
    {
        ValidarMultiplo
    }
}
