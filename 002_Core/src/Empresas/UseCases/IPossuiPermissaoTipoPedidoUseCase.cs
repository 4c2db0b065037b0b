/*
 * Single call, with no inputs, that checks permission to use order types.
 */
namespace Core.Empresas.UseCases
{
    public interface IPossuiPermissaoTipoPedidoUseCase
    {
        bool Executar();
    }
}
