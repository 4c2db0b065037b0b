/*
 * Grade version in use: none, V2 or V3; Nenhuma is the default.
 */
namespace Core.Pedidos.Modelo
{
    public enum VersaoGrade
    {
        Nenhuma,
        GradeV2,
        GradeV3
    }
}
