/*
 * Holds an order as an in-memory value that can be cloned and edited without touching the
 * database. The constructor sets the core fields, while the delivery address and client
 * identification properties are assigned afterwards by callers. Clone copies the order through
 * CloneIgnorandoItens and then clones each item, pointing it back at the new copy. The tag ids of
 * the client are loaded lazily from the tag link gateway the first time they are read.
 */
using Core.Clientes;
using Core.Clientes.TagDeClientes;
using Core.Infraestrutura.Utils;
using Core.PoliticasComerciais.DescontosEmLote;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos
{
    public class PedidoStruct : IPedido
    {
        #region Atributos que não existem na tabela

        /// <summary>
        /// These two lists sit in a region for data that is not stored in the order table.
        /// CloneIgnorandoItens copies their elements into the clone's own lists.
        /// </summary>
        public List<PoliticaDeDescontoStruct> PoliticasDoPedido { get; set; } = new List<PoliticaDeDescontoStruct>();
        public List<int> PoliticaPedido { get; set; } = new List<int>();
        /// <summary>
        /// Backing cache for IdsDasTags. Null means the tags have not been loaded yet.
        /// </summary>
        private List<int> _idsDasTags;

        public List<int> IdsDasTags
        {
            get
            {
                // The first read queries the tags of the current ClienteID and caches them.
                // Changing ClienteID later does not reload them unless null is assigned through
                // the setter.
                if (_idsDasTags == null)
                {
                    _idsDasTags = VinculoDeTagDeClientesGatewaySQLiteFactory.Make().ObterTagsDoCliente(ClienteID).Select(t => t.TagId).ToList();
                }
                return _idsDasTags;
            }
            set
            {
                _idsDasTags = value;
            }
        }


        #endregion

        /// <summary>
        /// Every parameter is optional. Itens defaults to null, and in that case
        /// AdicionarItemSemGravarNoBancoDeDados and RemoverItemSemGravarNoBancoDeDados throw until
        /// a list is assigned.
        /// </summary>
        public PedidoStruct(
                int id = default,
                int? configuracaoRentabilidadeId = default,
                int? rentabilidade = default,
                int representadaId = default,
                int clienteId = default,
                List<IItemPedido> itens = default,
                int? origem = default,
                int? statusB2B = default,
                bool resumido = default,
                decimal total = default,
                int condicaoPagamentoId = default,
                int numero = default,
                string status = default,
                DateTime dataEmissao = default,
                string condicaoPagamento = default,
                string clienteTipoPessoa = default,
                int criadorId = default,
                string clienteEstado = default,
                ICliente cliente = default,
                decimal? valorFrete = null,
                string rastreamento = null,
                decimal? totalSaldoFlex = null,
                int empresaId = default)
        {
            ID = id;
            ConfiguracaoRentabilidadeID = configuracaoRentabilidadeId;
            Rentabilidade = rentabilidade;
            RepresentadaID = representadaId;
            ClienteID = clienteId;
            Itens = itens;
            Origem = origem;
            StatusB2B = statusB2B;
            Resumido = resumido;
            Total = total;
            CondicaoPagamentoID = condicaoPagamentoId;
            Numero = numero;
            Status = status;
            DataEmissao = dataEmissao;
            CondicaoPagamento = condicaoPagamento;
            ClienteTipoPessoa = clienteTipoPessoa;
            CriadorID = criadorId;
            ClienteEstado = clienteEstado;
            Cliente = cliente;
            ValorFrete = valorFrete;
            Rastreamento = rastreamento;
            TotalSaldoFlex = totalSaldoFlex;
            EmpresaID = empresaId;
        }

        public int ID { get; }
        public int EmpresaID { get; set; }
        public int? ConfiguracaoRentabilidadeID { get; }
        public int? Rentabilidade { get; set; }
        public int RepresentadaID { get; }
        public int ClienteID { get; set; }
        public ICliente Cliente { get; set; }
        public string ClienteTipoPessoa { get; set; }
        public List<IItemPedido> Itens { get; set; }
        public int? Origem { get; set; }
        public int? StatusB2B { get; }
        public bool Resumido { get; set; }
        public decimal Total { get; set; }
        public int? TipoPedidoId { get; }

        public int CondicaoPagamentoID { get; set; }
        public string Status { get; }
        public int Numero { get; }
        public DateTime DataEmissao { get; }
        public string CondicaoPagamento { get; set; }
        public string ClienteEstado { get; set; }
        public int CriadorID { get; set; }

        /// <summary>
        /// True only when Status is exactly the string "2". A null or any other status gives false.
        /// </summary>
        public bool Gerado => Status == "2";

        /// <summary>
        /// Produces a deep copy of the item list. Each item is cloned and re-parented, so edits to
        /// the copy's items never reach the original order or its items.
        /// </summary>
        public IPedido Clone()
        {
            var pedido = (PedidoStruct)CloneIgnorandoItens();

            var ItensDoPedido = new List<IItemPedido>();

            // With null Itens the copy simply gets an empty list instead of failing.
            if (Itens != null)
                foreach (var item in Itens)
                {
                    var itemDoPedido = item.Clone();

                    itemDoPedido.Pedido = pedido;

                    ItensDoPedido.Add(itemDoPedido);
                }

            // pedido.Itens is the new empty list created in CloneIgnorandoItens, so only the
            // cloned items end up in it.
            pedido.Itens.AddRange(ItensDoPedido);

            return pedido;
        }

        /// <summary>
        /// Copies the order's fields into a new PedidoStruct with an empty item list.
        /// ClienteTipoPessoa, CriadorID, EmpresaID, the delivery address, the client name and CNPJ
        /// fields and TotalEmProdutos are not passed, so they start at their defaults. The tag
        /// cache also starts empty and reloads on first read.
        /// </summary>
        public IPedido CloneIgnorandoItens()
        {
            var id = ID;
            var clienteId = ClienteID;
            var condicaoPagamento = CondicaoPagamento;
            var condicaoPagamentoId = CondicaoPagamentoID;
            var configuracaoRentabilidade = ConfiguracaoRentabilidadeID;
            var dataEmissao = DataEmissao;
            var pedido = new PedidoStruct(
                                id,
                                configuracaoRentabilidade,
                                Rentabilidade,
                                RepresentadaID,
                                clienteId,
                                new List<IItemPedido>(),
                                Origem,
                                StatusB2B,
                                Resumido,
                                Total,
                                condicaoPagamentoId,
                                Numero,
                                Status,
                                dataEmissao,
                                condicaoPagamento,
                                clienteEstado: ClienteEstado,
                                cliente: Cliente,
                                valorFrete: ValorFrete,
                                rastreamento: Rastreamento,
                                totalSaldoFlex: TotalSaldoFlex);

            pedido.Itens.Clear();

            // AddRange fills the copy's own lists, so adding or removing policies on the copy
            // leaves the original's lists unchanged.
            pedido.PoliticaPedido.AddRange(PoliticaPedido);
            pedido.PoliticasDoPedido.AddRange(PoliticasDoPedido);

            return pedido;
        }

        public void AdicionarItemSemGravarNoBancoDeDados(IItemPedido itemPedido)
        {
            // Sets the back-reference before adding, so the item already points at this order once
            // it is in the list.
            itemPedido.Pedido = this;

            Itens.Add(itemPedido);
        }

        public void RemoverItemSemGravarNoBancoDeDados(IItemPedido item)
        {
            // Removes by equality and leaves item.Pedido pointing at this order. Nothing happens
            // if the item is absent.
            Itens.Remove(item);
        }

        /// <summary>
        /// The properties from here down are not constructor parameters and must be set by whoever
        /// builds the instance.
        /// </summary>
        public int? EnderecoEntregaId { get; set; }
        public string EnderecoEntregaNumero { get; set; }
        public string EnderecoEntregaEndereco { get; set; }
        public string EnderecoEntregaComplemento { get; set; }
        public string EnderecoEntregaEstado { get; set; }
        public string EnderecoEntregaCep { get; set; }
        public string EnderecoEntregaCidade { get; set; }
        public string EnderecoEntregaBairro { get; set; }

        public string ClienteRazaoSocial { get; set; }
        public string ClienteNomeFantasia { get; set; }
        public string ClienteCNPJ { get; set; }
        public decimal TotalEmProdutos { get; set; }
        public decimal? ValorFrete { get; set; }
        public string Rastreamento { get; set; }
        public decimal? TotalSaldoFlex { get; set; }
    }
}
