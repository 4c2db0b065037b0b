/*
 * Describes an order header: company, represented firm, customer snapshot fields, payment
 * condition, delivery address, freight, totals, tags and its list of IItemPedido lines. Items are
 * added and removed directly on the order object. The two clone methods return copies, with or
 * without the items.
 */
using Core.Clientes;
using Core.PoliticasComerciais.DescontosEmLote;
using System;
using System.Collections.Generic;

namespace Core.Pedidos
{
    public interface IPedido
    {
        int ID { get; }
        int EmpresaID { get; }
        int? ConfiguracaoRentabilidadeID { get; }
        int? Rentabilidade { get; set; }
        int RepresentadaID { get; }
        int ClienteID { get; set; }
        ICliente Cliente { get; }
        string ClienteTipoPessoa { get; set; }
        List<IItemPedido> Itens { get; }
        /// <summary>
        /// Read as PedidoStatusB2B: 0 means not B2B, 1 means open, 2 means concluded.
        /// </summary>
        int? StatusB2B { get; }
        /// <summary>
        /// Numeric origin; PedidoOrigem and PedidoOrigemEnum both give B2B as 7.
        /// </summary>
        int? Origem { get; set; }
        bool Resumido { get; }
        decimal Total { get; set; }
        int? TipoPedidoId { get; }
        int CondicaoPagamentoID { get; set; }
        /// <summary>
        /// Status as text; PedidoStatus gives "0" cancelled, "1" quote, "2" concluded.
        /// </summary>
        string Status { get; }
        int Numero { get; }
        DateTime DataEmissao { get; }
        string CondicaoPagamento { get; set; }
        string ClienteEstado { get; set; }
        int CriadorID { get; set; }
        bool Gerado { get; }
        decimal TotalEmProdutos { get; }
        List<int> PoliticaPedido { get; set; }
        List<PoliticaDeDescontoStruct> PoliticasDoPedido { get; }
        decimal? TotalSaldoFlex { get; set; }
        IPedido Clone();
        IPedido CloneIgnorandoItens();
        void AdicionarItemSemGravarNoBancoDeDados(IItemPedido itemPedido);
        void RemoverItemSemGravarNoBancoDeDados(IItemPedido item);
        int? EnderecoEntregaId { get; }
        string EnderecoEntregaNumero { get; }
        string EnderecoEntregaEndereco { get; }
        string EnderecoEntregaComplemento { get; }
        string EnderecoEntregaEstado { get; }
        string EnderecoEntregaCep { get; }
        string EnderecoEntregaCidade { get; }
        string EnderecoEntregaBairro { get; }
        string ClienteRazaoSocial { get; set; }        
        string ClienteNomeFantasia { get; set; }
        string ClienteCNPJ { get; set; }
        decimal? ValorFrete { get; set; }
        string Rastreamento { get; set; }
        List<int> IdsDasTags { get; set; }
    }
}
