/*
 * Shows the error raised when bad profitability blocks an action.
 */
namespace Core.Pedidos.Rentabilidade
{
    public interface IValidarBloqueioDeRentabilidadeRuimPresenter
    {
        void ApresentarMensagemDeErroDeBloqueioDeRentabilidadeRuim();
    }
}
