/*
 * Names the two grid tabs and lets a listener be asked to switch to one.
 */
namespace App.Droid.Pedidos.GradeV3
{
    public enum AbaGradeV3
    {
        AbaAdicionarProdutos,
        AbaJaAdicionados
    }

    public interface IAlterarAbaGradeV3
    {
        void AlterarParaAba(AbaGradeV3 novaAba);
    }
}
