/*
 * Search type with two generic members, valued zero and one.
 */
namespace Core.Infraestrutura
{
    public enum TipoPesquisa
    {
        Tipo0 = 0,
        Tipo1 = 1
    }
}
