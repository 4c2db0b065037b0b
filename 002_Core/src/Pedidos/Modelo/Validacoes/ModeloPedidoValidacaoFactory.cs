/*
 * Builds a new ModeloPedidoValidacao, so each caller gets its own result state.
 */
namespace Core.Pedidos.Modelo.Validacoes
{
    public static class ModeloPedidoValidacaoFactory
    {
        public static ModeloPedidoValidacao Make()
        {
            return new ModeloPedidoValidacao();
        }
    }
}
