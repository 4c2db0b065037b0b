/*
 * Collects the outcome of order-wide acréscimo or desconto checks and turns it into one alert
 * text. The use case calls an Apresentar method for an order-level violation, or an Adicionar
 * method for each offending item. The instance keeps that state, so ObterMensagemDeErro and
 * ExibirMensagemDeErro reflect everything recorded so far. Recorded items produce a list message;
 * otherwise the order-level limit is stated. An acréscimo error takes precedence over a desconto
 * error.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.Infraestrutura;
using Core.Infraestrutura.UI;

namespace Core.Pedidos.LimiteDeDesconto
{
    public class ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter
    {
        private readonly IAlertView _alertView;
        
        private const string MensagemErroAcrescimo = "O acréscimo não pode ser aplicado porque ele é maior que o limite permitido de {0}%.";
        private const string MensagemErroDesconto = "O desconto não pode ser aplicado porque ele é maior que o limite permitido de {0}%.";

        /// <summary>
        /// Shared by both kinds of violation. Nothing in this class clears it, so items accumulate
        /// on the same instance.
        /// </summary>
        private readonly List<IItemPedido> _itensQueSuperaramLimite = new List<IItemPedido>();

        public decimal? LimiteDeDesconto { get; private set; }
        public decimal? LimiteDeAcrescimo { get; private set; }
        public virtual bool PossuiErroDesconto { get; private set; }
        public virtual bool PossuiErroAcrescimo { get; private set; }

        public ValidarAdicaoOuSubstituicaoDeAcrescimoOuDescontoNosItensDoPedidoPresenter(IAlertView alertView)
        {
            _alertView = alertView;
        }

        public virtual void ApresentarErroLimiteDesconto(decimal? limiteDeDesconto)
        {
            this.LimiteDeDesconto = limiteDeDesconto;
            PossuiErroDesconto = true;
        }

        public virtual void ApresentarErroLimiteAcrescimo(decimal? limiteDeAcrescimo)
        {
            LimiteDeAcrescimo = limiteDeAcrescimo;
            PossuiErroAcrescimo = true;
        }

        public void ExibirMensagemDeErro()
        {
            // The text is computed at call time from the state recorded so far.
            TaskExceptions.TentarExecutar(_alertView.ExibirMensagem("Atenção!", ObterMensagemDeErro(), "Entendi", null, null));
        }

        public string ObterMensagemDeErro()
        {
            // An item-level result wins over an order-level one when both were recorded.
            if (_itensQueSuperaramLimite.Any())
            {
                return ObterMensagemDeErroDoLimiteDosItens();
            }

            return ObterMensagemDeErroDoLimite();
        }

        private string ObterMensagemDeErroDoLimiteDosItens()
        {
            // At most three items are named, in the order they were added; with five recorded, the
            // first three appear.
            var itensParaExibir = _itensQueSuperaramLimite.Take(3).ToList();
            var stringBuilder = new StringBuilder();

            foreach (var itemPedidoInformarPrecoPresenter in itensParaExibir)
            {
                // Only an exactly empty code switches to the name-only line.
                if(itemPedidoInformarPrecoPresenter.ProdutoCodigo != "")
                {
                    stringBuilder.AppendFormat("\n- {0} - {1}", itemPedidoInformarPrecoPresenter.ProdutoCodigo, itemPedidoInformarPrecoPresenter.ProdutoNome);
                }
                else
                {
                    stringBuilder.AppendFormat("\n- {0}", itemPedidoInformarPrecoPresenter.ProdutoNome);
                }
               
            }

            var itensRestantes = string.Empty;
            // With five items the tail reads "+2 itens"; with four it reads "+1 item", the
            // singular chosen from the count.
            if (_itensQueSuperaramLimite.Count > 3)
            {
                var quantidadeDeItens = _itensQueSuperaramLimite.Except(itensParaExibir).ToList().Count;
                var palavra = quantidadeDeItens == 1 ? "item" : "itens";

                itensRestantes = string.Format("+{0} {1}", quantidadeDeItens, palavra);
            }

            // The name is lower-cased to fit mid-sentence. The limit uses default decimal
            // formatting, and a null limit prints as nothing.
            return string.Format("O {0} não pode ser aplicado porque ele é maior que o limite permitido de {1}% em alguns itens.\n{2}\n\n{3}",
                ObterNomeDoQueExtrapolou().ToLower(),
                ObterLimiteQueExtrapolou(),
                stringBuilder.ToString(), 
                itensRestantes
                );
        }

        private string ObterNomeDoQueExtrapolou()
        {
            // Acréscimo is checked first, so when both flags are set the message names the
            // acréscimo and its limit.
            if (PossuiErroAcrescimo)
                return "Acréscimo";

            if (PossuiErroDesconto)
                return "Desconto";

            return string.Empty;
        }

        private decimal? ObterLimiteQueExtrapolou()
        {
            if (PossuiErroAcrescimo)
                return LimiteDeAcrescimo;

            if (PossuiErroDesconto)
                return LimiteDeDesconto;

            // Reached only if neither flag is set, which the item list path cannot produce,
            // because each Adicionar call sets one.
            return decimal.Zero;
        }

        private string ObterMensagemDeErroDoLimite()
        {
            if (PossuiErroAcrescimo)
                return string.Format(MensagemErroAcrescimo, LimiteDeAcrescimo);

            if (PossuiErroDesconto)
                return string.Format(MensagemErroDesconto, LimiteDeDesconto);

            // With no error recorded, the message is empty.
            return string.Empty;
        }

        public virtual void AdicionarItemQueSuperouLimiteDeAcrescimo(decimal? limite, IItemPedido item)
        {
            // Each call overwrites the stored limit, so the last recorded item's limit is the one
            // shown.
            LimiteDeAcrescimo = limite;
            PossuiErroAcrescimo = true;
            _itensQueSuperaramLimite.Add(item);
        }

        public virtual void AdicionarItemQueSuperouLimiteDeDesconto(decimal? limite, IItemPedido item)
        {
            LimiteDeDesconto = limite;
            PossuiErroDesconto = true;
            _itensQueSuperaramLimite.Add(item);
        }
    }
}
