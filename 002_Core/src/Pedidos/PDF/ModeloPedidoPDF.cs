/*
 * Turns an order and its related records into a read-only struct that Newtonsoft.Json serializes
 * under snake_case keys for the order PDF. The constructor copies and formats the order's scalar
 * values and builds a one-line delivery address. It then gathers the order's custom fields,
 * single-valued first and multi-valued after. Last, it builds the item list in display order.
 * While the items are built, each product may get its grade name set through a per-call cache of
 * product services keyed by grade snapshot ID.
 */
using System.Collections.Generic;
using System.Linq;
using Core.Colaboradores;
using Core.Clientes;
using Core.Pedidos.CamposCustom;
using Core.Pedidos.Modelo.Helpers;
using Core.Pedidos.TiposDePedido;
using Core.Produtos;
using Core.Transportadoras;
using Newtonsoft.Json;

namespace Core.Pedidos.PDF
{
    public struct ModeloPedidoPDF
    {
        [JsonProperty("contato_nome")]
        public string ContatoNome { get; }

        [JsonProperty("criador")]
        public string Criador { get; }

        [JsonProperty("tipo_pedido")]
        public string TipoPedido { get; }

        [JsonProperty("modalidade_entrega_nome")]
        public string ModalidadeEntregaNome { get; }

        [JsonProperty("prazo_entrega")]
        public string PrazoEntrega { get; }

        [JsonProperty("endereco_entrega_id")]
        public int? EnderecoEntregaId { get; }

        [JsonProperty("endereco_entrega")]
        public string EnderecoEntrega { get; }

        [JsonProperty("rastreamento")]
        public string Rastreamento { get; }

        [JsonProperty("informacoes_adicionais")]
        public string InformacoesAdicionais { get; }

        [JsonProperty("anexo")]
        public string Anexo { get; }

        [JsonProperty("numero")]
        public string Numero { get; }

        [JsonProperty("total")]
        public decimal Total { get; }

        [JsonProperty("total_sem_desconto")]
        public decimal TotalSemDesconto { get; }

        [JsonProperty("condicao_pagamento")]
        public string CondicaoPagamento { get; }

        [JsonProperty("data_emissao")]
        public string DataEmissao { get; }

        [JsonProperty("nota_fiscal")]
        public string NotaFiscal { get; }

        [JsonProperty("valor_frete")]
        public decimal ValorFrete { get; }

        [JsonProperty("status")]
        public string Status { get; }

        [JsonProperty("campos_custom")]
        public List<ModeloCampoCustomPDF> CamposCustom { get; }

        [JsonProperty("representada_id")]
        public int RepresentadaId { get; }

        [JsonProperty("cliente")]
        public ModeloClientePDF Cliente

        {
            get;
        }

        [JsonProperty("transportadora")]
        public ModeloTransportadoraPDF Transportadora { get; }

        /// <summary>
        /// Private, but still serialized, because Newtonsoft.Json includes non-public members
        /// marked with JsonProperty.
        /// </summary>
        [JsonProperty("itens")]
        private List<ModeloItemPedidoPDF> Itens { get; }

        [JsonProperty("total_em_produtos")]
        public decimal TotalEmProdutos { get; }

        public ModeloPedidoPDF(Pedido pedido, Colaborador criador, TipoPedido tipoPedido,
            Cliente cliente, Transportadora transportadora, Dictionary<int, string> produtosImagens,
            List<Produto> produtosAgregadores)
        {
            // Clears every field before the instance helpers below are called, as a struct
            // constructor needs. Properties not assigned later (delivery address, client, carrier)
            // stay null.
            this = default;
            ContatoNome = pedido.ContatoNome;
            Criador = criador?.Nome;
            // An order with no type is shown as "Venda".
            TipoPedido = tipoPedido != null ? tipoPedido.Nome : "Venda";

            ModalidadeEntregaNome = null;
            PrazoEntrega = null;

            if (pedido.EnderecoEntregaId.HasValue)
            {
                EnderecoEntregaId = pedido.EnderecoEntregaId;

                var enderecoAux = new List<string>
                {
                    pedido.EnderecoEntregaEndereco,
                    pedido.EnderecoEntregaComplemento,
                    pedido.EnderecoEntregaNumero,
                    pedido.EnderecoEntregaCep,
                    pedido.EnderecoEntregaBairro,
                    pedido.EnderecoEntregaCidade,
                    pedido.EnderecoEntregaEstado
                };

                // Joins only the non-empty parts, in the listed order with the complement before
                // the number. For example, street "Rua A", empty complement and number "10", with
                // the rest empty, gives "Rua A, 10".
                EnderecoEntrega = string.Join(", ", enderecoAux.Where(item => !string.IsNullOrEmpty(item)));
            }

            Rastreamento = pedido.Rastreamento;
            InformacoesAdicionais = pedido.InformacoesAdicionais;
            Anexo = string.Empty;
            Numero = pedido.Numero.ToString();
            Total = pedido.Total;
            TotalSemDesconto = pedido.TotalSemDesconto();
            CondicaoPagamento = pedido.CondicaoPagamento;
            // Day and month are zero-padded and the year has four digits.
            DataEmissao = pedido.DataEmissao.ToString("dd/MM/yyyy");
            NotaFiscal = pedido.NotaFiscal;
            // A missing freight value is shown as 0.
            ValorFrete = pedido.ValorFrete.GetValueOrDefault();
            Status = pedido.Status;
            TotalEmProdutos = pedido.TotalEmProdutos();
            RepresentadaId = pedido.RepresentadaID;
            // Without a client, Cliente stays null from the default above; the carrier check below
            // works the same way.
            if (cliente != null)
            {
                Cliente = new ModeloClientePDF(cliente);
            }

            if (transportadora != null)
            {
                Transportadora = new ModeloTransportadoraPDF(transportadora);
            }

            // Custom fields are read before the items, and each group is fetched separately from
            // the order.
            CamposCustom = ObterCamposCustom(pedido);
            Itens = ObterItens(pedido, produtosImagens, produtosAgregadores);
        }

        private List<ModeloCampoCustomPDF> ObterCamposCustom(Pedido pedido)
        {
            // Single-valued fields come first; the multi-valued ones found below are appended
            // after them.
            var camposCustom = CampoCustomPedido.Buscar(pedido);

            var modeloCamposCustom = ObterCamposCustom(camposCustom);

            var camposCustomMultiplo = CampoCustomPedido.BuscarCamposDeValorMultiplo(pedido);

            modeloCamposCustom.AddRange(ObterCamposCustomMultiplo(camposCustomMultiplo));

            return modeloCamposCustom;
        }

        /// <summary>
        /// Builds one model per field and its single value, in the dictionary's enumeration order.
        /// </summary>
        private List<ModeloCampoCustomPDF> ObterCamposCustom(
            IDictionary<CampoCustom, CampoCustomPedido> camposCustom)
        {
            var modelos = new List<ModeloCampoCustomPDF>();

            foreach (var campoCustomKeyValue in camposCustom)
            {
                var campoCustom = campoCustomKeyValue.Key;
                var valor = campoCustomKeyValue.Value;

                var modelo = new ModeloCampoCustomPDF(campoCustom, valor);

                modelos.Add(modelo);
            }

            return modelos;
        }

        private List<ModeloCampoCustomPDF> ObterCamposCustomMultiplo(
            IDictionary<CampoCustom, IEnumerable<CampoCustomPedido>> camposCustom)
        {
            var modelos = new List<ModeloCampoCustomPDF>();

            foreach (var campoCustomKeyValue in camposCustom)
            {
                var campoCustom = campoCustomKeyValue.Key;
                var valores = campoCustomKeyValue.Value;

                // All of a field's values go into one model as an array, so a multi-valued field
                // gives one entry, not one per value.
                var modelo = new ModeloCampoCustomPDF(campoCustom, valores.ToArray());

                modelos.Add(modelo);
            }

            return modelos;
        }

        private List<ModeloItemPedidoPDF> ObterItens(Pedido pedido,
            Dictionary<int, string> produtosImagens, List<Produto> produtosAgregadores)
        {

            var itens = new List<ModeloItemPedidoPDF>();

            // Online orders list their newest items first (highest ID). All other orders follow
            // the items' Ordem ascending.
            var itensOrdenados = pedido.EhPedidoOnline
                ? pedido.Itens.OrderByDescending(i => i.ID)
                : pedido.Itens.OrderBy(i => i.Ordem);

            // Shared by all items in this call, so items whose grade snapshots share an ID reuse
            // one product service.
            var cacheServicosDeProdutoAgregador = new Dictionary<int, ProdutoService>();

            foreach (var item in itensOrdenados)
            {
                // Null when the item's product is not a Produto.
                var produto = item.Produto as Produto;
                // Null when no aggregator product matches the item.
                var produtoAgregador = produtosAgregadores.FirstOrDefault(pa => pa.ID == item.ProdutoAgregadorId);

                // Runs before the item model is built, so any grade name it sets on the product is
                // already in place.
                ObterNomeGradeV3(pedido, produtoAgregador, item, cacheServicosDeProdutoAgregador);

                var modelo = new ModeloItemPedidoPDF(produto, item, pedido.Gerado,
                    produtosImagens, produtoAgregador);

                itens.Add(modelo);
            }

            return itens;
        }

        private static void ObterNomeGradeV3(Pedido pedido, Produto produtoAgregador, ItemPedido item, Dictionary<int, ProdutoService> cache)
        {
            // Items without an aggregator or a product keep their grade name unchanged.
            if (produtoAgregador is null || item.Produto is null)
            {
                return;
            }

            // A new gateway is made for each item that reaches this point.
            var gatewayProdutoGradeSnapshot = Produtos.Grades.V3.Gateways.ProdutoGradeSnapshotGatewaySQLiteFactory.Make();

            var produtoGradeSnapshot = gatewayProdutoGradeSnapshot.ObterPorSnapshotId(item.ProdutoGradeSnapshotID);
            // Without a snapshot for the item, nothing is changed.
            if (produtoGradeSnapshot is null)
            {
                return;
            }

            if (!cache.TryGetValue(produtoGradeSnapshot.ID, out var produtoService))
            {
                produtoService =
                    ProdutoServiceFactory.Make(
                        produtoGradeSnapshot.ID,
                        Infraestrutura.Utils.Sessao.sessao.EmpresaLogada.ID,
                        pedido.RepresentadaID);

                cache.Add(produtoGradeSnapshot.ID, produtoService);
            }

            // Only Produto instances get a grade name, looked up by the product's ID.
            if (item.Produto is Produto produtoV2)
            {
                produtoV2.NomeGrade = produtoService.ObterNome(item.Produto.ID);
            }
        }
    }
}
