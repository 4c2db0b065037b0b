/*
 * Marks a visit record as check-in (1) or check-out, which implicitly takes 2.
 */
namespace Core.Clientes.Atendimentos.CheckInCheckOuts
{
    public enum CheckInCheckOutEnum
    {
        CheckIn = 1,

        CheckOut
    }
}
