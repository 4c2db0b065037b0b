/*
 * Free-text payment condition editor. It writes the trimmed text to the order and clears the
 * order's condition and payment-form IDs, so a typed condition is not stored alongside a linked
 * one.
 */
using Core.Pedidos;
using System;

namespace Core.CondicoesDePagamento
{
    public class CondicaoDePagamentoTextoLivreViewModel : ICondicaoDePagamentoViewModel
    {
        private string _textoLivre = string.Empty;

        public string TextoLivre
        {
            get
            {
                return _textoLivre;
            }
            set
            {
                // Null is stored as empty, so the Trim and IsNullOrWhiteSpace calls on TextoLivre
                // never receive null.
                _textoLivre = value != null ? value : string.Empty;
            }
        }

        public bool Preenchido
        {
            get
            {
                return !string.IsNullOrWhiteSpace(TextoLivre);
            }
        }

        public void AtribuirAoPedido(Pedido pedido)
        {
            pedido.CondicaoPagamentoID = 0;
            pedido.CondicaoPagamento = TextoLivre.Trim();
            pedido.FormaPagamentoID = 0;
        }

        public void ObterDoPedido(Pedido pedido)
        {
            TextoLivre = pedido.CondicaoPagamento;
        }
    }
}
