/*
 * Checks a whole order for items whose profitability falls in the bad range and builds a message
 * that blocks the operation. Executar chains three checks: the user may view profitability, the
 * order's configuration exists and is active, and that configuration blocks bad items. Only then
 * is each item classified. PossuiConfiguracao stores the configuration in a field that
 * BloqueioDeItensRuinsAtivo and the entity built in Executar read, so the checks must run in this
 * order.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Core.Pedidos.Rentabilidade
{
    public class ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecase
    {
        private readonly PermiteVisualizarRentabilidadeUsecase _permiteVisualizarRentabilidadeUsecase;
        private readonly IPedidoGateway _pedidoGateway;
        private readonly IConfiguracaoRentabilidadeGateway _configuracaoRentabilidadeGateway;

        /// <summary>
        /// Both fields are filled during Executar and stay set on the instance after it returns.
        /// </summary>
        private IConfiguracaoRentabilidadeStruct _configuracaoRentabilidade;
        private RentabilidadeEntity _rentabilidadeEntity;

        public ValidarBloqueioDeRentabilidadeRuimNoPedidoUsecase(PermiteVisualizarRentabilidadeUsecase permiteVisualizarRentabilidadeUsecase, IPedidoGateway pedidoGateway, IConfiguracaoRentabilidadeGateway configuracaoRentabilidadeGateway)
        {
            _permiteVisualizarRentabilidadeUsecase = permiteVisualizarRentabilidadeUsecase;
            _pedidoGateway = pedidoGateway;
            _configuracaoRentabilidadeGateway = configuracaoRentabilidadeGateway;
        }

        public (bool possuiErro, string mensagemErro) Executar(IPedido pedido)
        {
            // && short-circuits, so BloqueioDeItensRuinsAtivo runs only after PossuiConfiguracao
            // has loaded _configuracaoRentabilidade.
            if (TemPermissao() && PossuiConfiguracao(pedido.ID) && BloqueioDeItensRuinsAtivo())
            {
                _rentabilidadeEntity = RentabilidadeFactoryMethod.Make(_configuracaoRentabilidade);

                var itensComRentabilidadeRuim = new List<IItemPedido>();
                foreach (var itemPedido in pedido.Itens)
                {
                    if (RentabilidadeDoItemFicouRuim(itemPedido))
                        itensComRentabilidadeRuim.Add(itemPedido);
                }

                if (itensComRentabilidadeRuim.Any())
                    return (true, ObterMensagemComItensComRentabilidadeRuim(itensComRentabilidadeRuim));
            }

            // Reached when any check fails or no item is bad; the message is then empty.
            return (false, string.Empty);
        }

        private bool TemPermissao()
        {
            return _permiteVisualizarRentabilidadeUsecase.Executar();
        }

        private bool PossuiConfiguracao(int pedidoID)
        {
            try
            {
                // The configuration is found through the ID stored on the order; exceptions other
                // than the missing-configuration one propagate to the caller.
                var configuracaoId = _pedidoGateway.ObterConfiguracaoDeRentabilidadeID(pedidoID);
                _configuracaoRentabilidade = _configuracaoRentabilidadeGateway.ObterPorID(configuracaoId);

                var configuracaoRentabilidadeEntity = new ConfiguracaoRentabilidadeEntity(_configuracaoRentabilidade);
                return configuracaoRentabilidadeEntity.IsAtiva();
            }
            catch (ConfiguracaoRentabilidadeInexistenteException)
            {
                return false;
            }
        }

        private bool BloqueioDeItensRuinsAtivo()
        {
            return _configuracaoRentabilidade.BloquearItensRuins;
        }

        private bool RentabilidadeDoItemFicouRuim(IItemPedido item)
        {
            var rentabilidade = _rentabilidadeEntity.FaixaDeRentabilidade(item);
            // HasFlag is true when every bit of Ruim is set in the returned range.
            return rentabilidade.HasFlag(RentabilidadeEnum.Ruim);
        }

        /// <summary>
        /// Lists at most three items, as code - name, or name alone when the code is an empty
        /// string, then summarizes the rest. Example: five bad items list the first three and end
        /// with +2 itens; four end with +1 item.
        /// </summary>
        private string ObterMensagemComItensComRentabilidadeRuim(List<IItemPedido> itensComRentabilidadeRuim)
        {
            var itensParaError = itensComRentabilidadeRuim.Take(3).ToList();
            var retorno = new StringBuilder();
            foreach (var item in itensParaError)
            {
                if (item.ProdutoCodigo != "")
                    retorno.AppendFormat("\n- {0} - {1}", item.ProdutoCodigo, item.ProdutoNome);
                else
                    retorno.AppendFormat("\n- {0}", item.ProdutoNome);
            }

            var outrosItens = string.Empty;
            if (itensComRentabilidadeRuim.Count > 3)
            {
                // Except counts the distinct items outside the first three.
                var qtd = itensComRentabilidadeRuim.Except(itensParaError).ToList().Count;
                var itemOuItens = qtd == 1 ? "item" : "itens";
                outrosItens = string.Format("\n\n+{0} {1}", qtd, itemOuItens);
            }

            return string.Format("A operação não pode ser realizada porque a rentabilidade ficou ruim nos seguintes itens:\n{0}{1}", retorno, outrosItens);
        }
    }
}
