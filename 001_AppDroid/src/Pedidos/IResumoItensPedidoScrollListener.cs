/*
 * Callback pair that scroll code uses to show or hide the panel shadow.
 */
namespace App.Droid.Pedidos
{
    public interface IResumoItensPedidoScrollListener
    {
        void ExibirSombraDoPainel();
        void EsconderSombraDoPainel();
    }
}
