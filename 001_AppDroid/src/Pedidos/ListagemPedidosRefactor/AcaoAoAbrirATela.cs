/*
 * Sets what the order list does on opening; Nenhuma is zero, so the default means no action.
 */
namespace App.Droid.Pedidos.ListagemPedidosRefactor
{
    public enum AcaoAoAbrirATela
    {
        Nenhuma,
        RecarregarTudo,
        AtualizarPedido
    }
}
