/*
 * Checks an order total without IPI and ST against an optional minimum.
 */
namespace Core.Pedidos.ValorMinimoPorCondicaoDePagamento
{
    public interface IVerificarValorMinimoCondicaoDePagamentoUsecase
    {
        bool Executar(decimal totalSEMIPIST, decimal? valorMinimo);
    }
}
