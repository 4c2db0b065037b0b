/*
 * Immutable row for an order list. A row is built either as a real order through the constructor
 * or as one of four special rows: loading placeholder, empty screen, informational text or legend.
 * The special flags have private setters and are set only by the Criar factories, through object
 * initializers. Formatted properties fall back to "-" when the underlying text is blank.
 * SaoEntidadesEquivalentes compares row identity, while SaoConteudosEquivalentes compares every
 * field.
 */
using System;
using Core.Infraestrutura.Utils;
using Core.Pedidos.HistoricosDeStatus;
using Core.Pedidos.Rentabilidade;

namespace Core.Pedidos.UI
{
    public struct PedidoUi
    {
        public int ID { get; }

        public bool Header { get; }

        public DateTime DataCriacao { get; }

        public DateTime DataEmissao { get; }

        /// <summary>
        /// Computed on every read rather than stored.
        /// </summary>
        public string DataEmissaoFormatada => Formatacao.DataComDiaSemana(DataEmissao);

        public RentabilidadeEnum Rentabilidade { get; }

        public bool RentabilidadeVisivel { get; }

        public string EmitidoPor { get; }

        public string Moeda { get; }

        public string Valor { get; }

        public bool IsFaturado { get; }

        public bool IsOnline { get; }

        public int? StatusB2B { get; }

        public int? Origem { get; }

        public string ClienteNomeFantasia { get; }

        public string ClienteRazaoSocial { get; }

        /// <summary>
        /// Prefers the trade name, then the legal name, then "-", where blank means null, empty or
        /// whitespace.
        /// </summary>
        public string ClienteFormatado => ObterClienteFormatado();

        public string RepresentadaNomeFantasia { get; }

        public bool DeveExibirRepresentada { get; }

        public string RepresentadaFormatada
        {
            get
            {
                // Null, empty or whitespace-only names all become "-".
                if (!string.IsNullOrWhiteSpace(RepresentadaNomeFantasia))
                {
                    return RepresentadaNomeFantasia;
                }

                return "-";
            }
        }

        public string CondicaoPagamento { get; }

        public string CondicaoPagamentoFormatada
        {
            get
            {
                if (!string.IsNullOrWhiteSpace(CondicaoPagamento))
                {
                    return CondicaoPagamento;
                }

                return "-";
            }
        }

        public IHistoricoStatusPedido HistoricoStatusPedido { get; }

        public StatusPedidoStruct StatusPedido { get; }

        public string Status { get; }

        public string DescricaoPedidoOuOrcamento { get; }

        public int Numero { get; }

        /// <summary>
        /// Private setters let the Criar factories set these flags in an object initializer while
        /// keeping them read-only outside the struct.
        /// </summary>
        public bool EhPlaceholderDeLoading { get; private set; }

        public bool EhTelaSemRegistros { get; private set; }

        public bool EhTextoInformativo { get; private set; }

        public bool EhLegenda { get; private set; }

        /// <summary>
        /// Every parameter is optional, and the default rentabilidade is Otimo, not Indefinida, so
        /// a row built without that argument reports the top band.
        /// </summary>
        public PedidoUi(int id = 0,
                        bool header = false,
                        DateTime dataCriacao = default,
                        DateTime dataEmissao = default,
                        RentabilidadeEnum rentabilidade = RentabilidadeEnum.Otimo,
                        bool rentabilidadeVisivel = false,
                        string emitidoPor = default,
                        string moeda = default,
                        string valor = default,
                        bool isFaturado = false,
                        bool isOnline = false,
                        int? statusB2B = default,
                        int? origem = default,
                        string clienteNomeFantasia = default,
                        string clienteRazaoSocial = default,
                        string representadaNomeFantasia = default,
                        bool deveExibirRepresentada = false,
                        string condicaoPagamento = default,
                        IHistoricoStatusPedido historicoStatusPedido = default,
                        StatusPedidoStruct statusPedido = default,
                        string status = default,
                        string descricaoPedidoOuOrcamento = default,
                        int numero = 0)
        {
            ID = id;
            Header = header;
            DataCriacao = dataCriacao;
            DataEmissao = dataEmissao;
            Rentabilidade = rentabilidade;
            RentabilidadeVisivel = rentabilidadeVisivel;
            EmitidoPor = emitidoPor;
            Moeda = moeda;
            Valor = valor;
            IsFaturado = isFaturado;
            IsOnline = isOnline;
            StatusB2B = statusB2B;
            Origem = origem;
            ClienteNomeFantasia = clienteNomeFantasia;
            ClienteRazaoSocial = clienteRazaoSocial;
            RepresentadaNomeFantasia = representadaNomeFantasia;
            DeveExibirRepresentada = deveExibirRepresentada;
            CondicaoPagamento = condicaoPagamento;
            HistoricoStatusPedido = historicoStatusPedido;
            StatusPedido = statusPedido;
            Status = status;
            DescricaoPedidoOuOrcamento = descricaoPedidoOuOrcamento;
            Numero = numero;

            // A struct constructor has to assign every auto-property, so these flags are set to
            // false explicitly; rows built here are never special rows.
            EhPlaceholderDeLoading = false;
            EhTelaSemRegistros = false;
            EhTextoInformativo = false;
            EhLegenda = false;
        }

        private string ObterClienteFormatado()
        {
            if (string.IsNullOrWhiteSpace(ClienteNomeFantasia))
            {
                if (!string.IsNullOrWhiteSpace(ClienteRazaoSocial))
                {
                    return ClienteRazaoSocial;
                }

                return "-";
            }

            return ClienteNomeFantasia;
        }

        public override string ToString()
        {
            var descricao = DescricaoPedidoOuOrcamento;
            // Example: "Pedido" with Numero 42 gives "Pedido #42", while a Numero of 0 or less
            // leaves the description unchanged.
            if (Numero > 0)
            {
                descricao += $" #{Numero}";
            }

            return descricao;
        }

        public static bool SaoEntidadesEquivalentes(PedidoUi pedido, PedidoUi outroPedido)
        {
            // Loading, informational and legend rows never match anything, not even another row of
            // the same kind. Empty-screen rows are not checked here, so two of them, both with ID
            // 0, count as the same entity.
            if (pedido.EhPlaceholderDeLoading || outroPedido.EhPlaceholderDeLoading)
            {
                return false;
            }

            if (pedido.EhTextoInformativo || outroPedido.EhTextoInformativo)
            {
                return false;
            }

            if (pedido.EhLegenda || outroPedido.EhLegenda)
            {
                return false;
            }

            // Otherwise identity is only the order ID, whatever the other fields hold.
            return pedido.ID == outroPedido.ID;
        }

        /// <summary>
        /// Uses the struct's default value equality, which compares each field with that field's
        /// own Equals.
        /// </summary>
        public static bool SaoConteudosEquivalentes(PedidoUi pedido, PedidoUi outroPedido)
            => pedido.Equals(outroPedido);

        /// <summary>
        /// The object initializer starts from a zero-initialized struct, not the constructor, so
        /// every other field holds its type default (ID 0, null strings) rather than the
        /// constructor's parameter defaults.
        /// </summary>
        public static PedidoUi CriarPlaceholderDeLoading()
            => new PedidoUi { EhPlaceholderDeLoading = true };

        public static PedidoUi CriarTelaSemRegistros()
            => new PedidoUi { EhTelaSemRegistros = true };

        public static PedidoUi CriarTextoInformativo()
            => new PedidoUi { EhTextoInformativo = true };

        public static PedidoUi CriarLegenda()
            => new PedidoUi { EhLegenda = true };
    }
}
