/*
 * Receives each item found with bad profitability; PossuiErro and ObterMensagemDeErro then report
 * the outcome.
 */
namespace Core.Pedidos.Rentabilidade
{
    public interface IValidarRentabilidadeRuimNaAdicaoDeDescontosNosItensDoPedidoPresenter
    {
        void ItemComRentabilidadeRuim(IItemPedido item);
        bool PossuiErro();
        string ObterMensagemDeErro();
    }
}
