/*
 * Item editing callbacks: scroll the list to a position, or open a product's image carousel.
 */
namespace App.Droid.Pedidos.GradeV3
{
    public interface IEdicaoDeItemV3
    {
        void PosicioneItemNaListagem(int posicao);
        void AbrirCarrosselDeImagens(int produtoId);
    }
}
