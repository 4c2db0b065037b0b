/*
 * Three-way comparison result whose values match the sign of a CompareTo result.
 */
namespace Core.Infraestrutura
{
    public enum Comparacao
    {
        Menor = -1,
        Igual = 0,
        Maior = 1
    }
}
