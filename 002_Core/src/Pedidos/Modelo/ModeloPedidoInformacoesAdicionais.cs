/*
 * Holds extra order data as settable properties and derives display state from raw string codes.
 * StatusPedido and StatusFaturamento each build a fresh StatusPedidoStruct on every read, mapping
 * a numeric code to a label, colors and visibility. Descricao builds its text on first read and
 * keeps it. AtualizarCliente copies the fiscal fields from a Cliente.
 */
using System;
using Core.Clientes;

namespace Core.Pedidos.Modelo
{
    public class ModeloPedidoInformacoesAdicionais
    {
        public int? Origem { get; set; }
        public int Numero { get; set; }
        public string Status { get; set; }
        public StatusPedidoStruct StatusPedido
        {
            get
            {
                // A null or empty Status counts as id 1. A non-numeric Status makes int.Parse
                // throw FormatException. Every order status starts as visible to the user.
                var statusPedido = new StatusPedidoStruct
                {
                    id = string.IsNullOrEmpty(Status) ? 1 : int.Parse(Status),
                    DeveSerExibidoAoUsuario = true
                };

                // Ids other than 0, 1 or 2 come back with only the id and visibility set, and text
                // and colors left at their defaults.
                if (statusPedido.id == 0)
                {
                    statusPedido.texto = "Cancelado";
                    statusPedido.cor = "#F75E5E";
                    statusPedido.corTexto = "#FFFFFF";
                }
                else if (statusPedido.id == 1)
                {
                    statusPedido.texto = "Em orçamento";
                    statusPedido.cor = "#edd24e";
                    statusPedido.corTexto = "#FFAF7D13";
                }
                else if (statusPedido.id == 2)
                {
                    statusPedido.texto = "Concluído";
                    statusPedido.cor = "#01cd78";
                    statusPedido.corTexto = "#FFFFFF";
                }

                return statusPedido;
            }
        }
        public string Faturamento { get; set; }
        public StatusPedidoStruct StatusFaturamento
        {
            get
            {
                var faturamento = new StatusPedidoStruct();

                // TryParse turns a null, empty or non-numeric Faturamento into 0, so such values
                // read as awaiting billing and hidden from the user.
                faturamento.id = int.TryParse(Faturamento, out int faturamentoId) ? faturamentoId : 0;

                if (faturamento.id == 0)
                {
                    faturamento.texto = "Aguardando Faturamento";
                    faturamento.cor = "";
                    faturamento.DeveSerExibidoAoUsuario = false;
                }
                else if (faturamento.id == 1)
                {
                    faturamento.texto = "Parcialmente Faturado";
                    faturamento.cor = "#FF8330";
                    faturamento.DeveSerExibidoAoUsuario = true;
                }
                else if (faturamento.id == 2)
                {
                    faturamento.texto = "Faturado";
                    faturamento.cor = "#FF8330";
                    faturamento.DeveSerExibidoAoUsuario = true;
                }

                return faturamento;
            }
        }
        /// <summary>
        /// Only the exact string "2" counts. " 2" or "02" does not, even though StatusPedido would
        /// parse either one as id 2.
        /// </summary>
        public bool IsConcluido => Status == "2";

        private string _descricao;
        public string Descricao
        {
            // The text is built once and kept. It reflects Status and Numero as they were at the
            // first read and is not rebuilt if they change later.
            get => _descricao ?? FormatarDescricaoDoPedido();
        }

        private string FormatarDescricaoDoPedido()
        {
            string tituloProposta = IsConcluido ? "Pedido" : "Orçamento";
            // Example: Numero 15 with Status "2" gives "Pedido #15". Numero 0 or below gives just
            // the title, "Pedido" or "Orçamento".
            _descricao = Numero > 0 ? $"{tituloProposta} #{Numero}" : $"{tituloProposta}";
            return _descricao;
        }

        public int OnlineId { get; set; }
        /// <summary>
        /// When OnlineId is negative, IsOnline and IsOffline are both false.
        /// </summary>
        public bool IsOnline => OnlineId > 0;
        public bool IsOffline => OnlineId == 0;
        public DateTime DataEmissao { get; set; }
        public int FormaPagamentoId { get; set; }
        public string InformacoesAdicionais { get; set; }

        public int ContatoId { get; set; }
        public string ContatoNome { get; set; }

        public string ClienteCNPJ { get; set; }
        public string ClienteSuframa { get; set; }
        public int? ClienteExcecaoFiscalId { get; set; }
        /// <summary>
        /// A null cliente throws NullReferenceException. The three fiscal fields are always
        /// overwritten together, null values included.
        /// </summary>
        public void AtualizarCliente(Cliente cliente)
        {
            ClienteCNPJ = cliente.CNPJ;
            ClienteSuframa = cliente.Suframa;
            ClienteExcecaoFiscalId = cliente.ExcecaoFiscalID;
        }

        public string RepresentadaCNPJ { get; set; }
        public string TransportadoraNome { get; set; }
        public string CondicaoPagamento { get; set; }
        public int? TipoPedidoId { get; set; }
        public string TipoPedidoNome { get; set; }
        public string Rastreamento { get; set; }
    }
}
