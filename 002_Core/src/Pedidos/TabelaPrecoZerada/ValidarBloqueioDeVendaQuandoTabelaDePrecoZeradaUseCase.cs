/*
 * Decides whether an order item must be refused because its price table gives it a zero price, and
 * can show an alert about it. Each check first reads the logged-in company's setting for blocking
 * zero-priced sales, and only when that setting is on does it load the item's price table and
 * compare the price to zero. ExecutarAsync runs the same reads through AppTask.Run, while the list
 * overload stops at the first blocked item without any alert. Make reads the logged-in company
 * from Sessao.
 */
namespace Core.Pedidos.TabelaPrecoZerada
{
    using System.Collections.Generic;
    using System.Threading.Tasks;
    using Core.Configuracoes;
    using Core.Infraestrutura;
    using Core.Infraestrutura.Threading.Tasks;
    using Core.Infraestrutura.UI;
    using Core.Infraestrutura.Utils;
    using Core.TabelasDePreco;

    public class ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase
    {
        private readonly ITabelaPrecoGateway _tabelaPrecoGateway;

        private readonly IAlertView _alertView;

        readonly IConfiguracoesGateway _configuracoesGateway;

        /// <summary>
        /// Title, text and button label of the alert shown when a zero-priced item is blocked.
        /// </summary>
        readonly string Titulo = "Atenção";

        readonly string Descricao = "Não é permitido inserir um item com preço zerado.";

        readonly string Botao = "Ok";

        public ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase(IConfiguracoesGateway configuracoesGateway, ITabelaPrecoGateway tabelaPrecoGateway, IAlertView alertView)
        {
            _tabelaPrecoGateway = tabelaPrecoGateway;
            _alertView = alertView;
            _configuracoesGateway = configuracoesGateway;
        }

        /// <summary>
        /// Example: with the setting off it returns false without touching the price table. With
        /// the setting on and a price of 0.00, it returns true and shows the alert unless
        /// deveExibirMensagem is false.
        /// </summary>
        public bool Executar(IItemPedido itemPedido, bool deveExibirMensagem = true)
        {
            var temConfiguracaoDeBloquearVendaParaTabelaDePrecoZerada = ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado();
            if (!temConfiguracaoDeBloquearVendaParaTabelaDePrecoZerada)
            {
                return false;
            }

            var deveBloquearVendaPorTabelaDePrecoZerada = DeveBloquearPorPrecoZerado(itemPedido);
            var podeExibirMensagem = deveBloquearVendaPorTabelaDePrecoZerada && deveExibirMensagem;
            if (podeExibirMensagem)
            {
                ExibirMensagemDeBloqueio();
            }

            return deveBloquearVendaPorTabelaDePrecoZerada;
        }

        public void ExibirMensagemDeBloqueio()
        {
            // The alert task is passed to TaskExceptions.TentarExecutar instead of being awaited
            // here.
            TaskExceptions.TentarExecutar(_alertView.ExibirMensagem(Titulo, Descricao, Botao));
        }

        public bool DeveBloquearPorPrecoZerado(IItemPedido itemPedido)
        {
            var tabelaDePreco = _tabelaPrecoGateway.ObterPorID(itemPedido.TabelaPrecoID);
            // A price table that cannot be found does not block the item.
            if (tabelaDePreco == null)
            {
                return false;
            }

            var precoProduto = tabelaDePreco.BuscarPrecoProduto(itemPedido.Produto);

            // Only an exact zero blocks; any other price, positive or negative, lets the item
            // through.
            return precoProduto == decimal.Zero;
        }

        public bool ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado()
        {
            var codigoEmpresa = Sessao.sessao.EmpresaLogada.ID;
            return _configuracoesGateway.ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado(codigoEmpresa);
        }

        public async Task<bool> ExecutarAsync(IItemPedido itemPedido, bool deveExibirMensagem = true)
        {
            // Both the setting read and the price-table read run inside AppTask.Run, and the alert
            // is requested only after the await.
            var deveBloquearVendaPorTabelaDePrecoZerada = await AppTask.Run(() =>
            {
                var temConfiguracaoDeBloquearVendaParaTabelaDePrecoZerada = ObterConfiguracaoParaBloquearVendaProdutosComPrecoZerado();
                if (!temConfiguracaoDeBloquearVendaParaTabelaDePrecoZerada)
                {
                    return false;
                } 

                return DeveBloquearPorPrecoZerado(itemPedido);
            });

            var podeExibirMensagem = deveBloquearVendaPorTabelaDePrecoZerada && deveExibirMensagem;
            if (podeExibirMensagem)
            {
                TaskExceptions.TentarExecutar(_alertView.ExibirMensagem(Titulo, Descricao, Botao));
            }

            return deveBloquearVendaPorTabelaDePrecoZerada;
        }

        /// <summary>
        /// Per-item alerts are suppressed, and an empty list returns false. The company setting is
        /// read again for each item checked.
        /// </summary>
        public bool Executar(IEnumerable<IItemPedido> itensDoPedido)
        {
            foreach (var itemPedido in itensDoPedido)
            {
                var deveBloquearVendaPorTabelaDePrecoZerada = Executar(itemPedido, false);
                if (deveBloquearVendaPorTabelaDePrecoZerada)
                {
                    return true;
                }
            }

            return false;
        }
    }

    public static class ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCaseFactory
    {
        public static ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase Make()
        {
            var configuracoesGateway = ConfiguracoesGatewayFactory.Make();
            var alertView = AlertViewFactory.Make();

            var codigoEmpresa = Sessao.sessao.EmpresaLogada.ID; 
            var tabelaPrecoGateway = new TabelaPrecoGatewaySQLite(codigoEmpresa);

            return new ValidarBloqueioDeVendaQuandoTabelaDePrecoZeradaUseCase(configuracoesGateway, tabelaPrecoGateway, alertView);
        }
    }
}
