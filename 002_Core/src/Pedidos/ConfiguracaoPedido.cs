/*
 * Stores one company's order print settings as a row of pedidos_configuracaopedido and as JSON,
 * and uses them to shape printed output. The Column and JsonProperty strings are the storage and
 * wire keys, so they must stay in step with the table and the serialized data; with
 * MemberSerialization.OptIn only members marked JsonProperty travel in JSON. The flags feed
 * ProporcoesPedido, which returns relative widths for the enabled item columns, and
 * ExibirHeaderDeDetalhesDaRepresentada. OrdenacaoItem picks the sort in ItensImpressao, and
 * ObterCasasDecimaisDoPreco turns the stored decimal places into a usable count.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using SQLite;
using Core.Infraestrutura;
using Core.Sincronizacao;

namespace Core.Pedidos
{
    [Table("pedidos_configuracaopedido"), JsonObject(MemberSerialization.OptIn)]
    public class ConfiguracaoPedido : ModelBase
    {
        /// <summary>
        /// A new instance starts with a fixed OrdenacaoPedido, the fallback item sort and twelve
        /// display flags switched on. Every other bool stays false and CasasDecimaisDoPreco stays
        /// null, which ObterCasasDecimaisDoPreco reads as 2.
        /// </summary>
        public ConfiguracaoPedido()
        {
            // The default is a comma-separated list of six codes; nothing in this class reads it
            // back.
            this.OrdenacaoPedido = "CAB,REP,CLI,ITEM,INFO,ROD";
            // "0" matches no case in ItensImpressao, so by default items come out in descending ID
            // order.
            this.OrdenacaoItem = "0";
            // The chained assignment evaluates right to left and sets all twelve flags to true.
            // Flags left out of this chain, such as MostrarAcrescimos and
            // MostrarQuantidadeEstoque, keep the bool default of false.
            MostrarCodigoProduto = MostrarDescricaoProduto = MostrarPrecoTabela = MostrarDescontos = MostrarPrecoLiquido = MostrarIPI = MostrarST = MostrarQuantidade = MostrarSubtotal = MostrarValorTotal = MostrarRazaoSocialRepresentada = MostrarTipoPedido = true;
        }

        #region Pedidos

        [Column("ordenacao_pedido")]
        [JsonProperty("ordenacao_pedido")]
        public string OrdenacaoPedido { get; set; }

        [Column("ordenacao_item")]
        [JsonProperty("ordenacao_item")]
        public string OrdenacaoItem { get; set; }

        [Column("mostrar_imagem_produto")]
        [JsonProperty("mostrar_imagem_produto")]
        public Boolean MostrarImagemProduto { get; set; }

        [Column("mostrar_vendedor_pedido")]
        [JsonProperty("mostrar_vendedor_pedido")]
        public bool MostrarVendedorPedido { get; set; }

        [Column("cabecalho_pedido")]
        [JsonProperty("cabecalho_pedido")]
        public string CabecalhoPedido { get; set; }

        #region Itens

        [Column("mostrar_descricao_produto")]
        [JsonProperty("mostrar_descricao_produto")]
        public bool MostrarDescricaoProduto { get; set; }

        [Column("mostrar_preco_tabela")]
        [JsonProperty("mostrar_preco_tabela")]
        public bool MostrarPrecoTabela { get; set; }

        [Column("mostrar_codigo_produto")]
        [JsonProperty("mostrar_codigo_produto")]
        public bool MostrarCodigoProduto { get; set; }

        [Column("mostrar_descontos")]
        [JsonProperty("mostrar_descontos")]
        public bool MostrarDescontos { get; set; }

        [Column("mostrar_acrescimos")]
        [JsonProperty("mostrar_acrescimos")]
        public bool MostrarAcrescimos { get; set; }

        [Column("mostrar_preco_liquido")]
        [JsonProperty("mostrar_preco_liquido")]
        public bool MostrarPrecoLiquido { get; set; }

        [Column("mostrar_ipi")]
        [JsonProperty("mostrar_ipi")]
        public bool MostrarIPI { get; set; }

        [Column("mostrar_st")]
        [JsonProperty("mostrar_st")]
        public bool MostrarST { get; set; }

        [Column("mostrar_quantidade")]
        [JsonProperty("mostrar_quantidade")]
        public bool MostrarQuantidade { get; set; }

        /// <summary>
        /// The property name and the stored key differ. Only the attribute strings matter for
        /// storage and JSON, so renaming the property leaves the mapping intact, but changing these
        /// strings does not.
        /// </summary>
        [Column("mostrar_tipo_de_pedido")]
        [JsonProperty("mostrar_tipo_de_pedido")]
        public bool MostrarTipoPedido { get; set; }

        [Column("mostrar_subtotal")]
        [JsonProperty("mostrar_subtotal")]
        public bool MostrarSubtotal { get; set; }

        #endregion
        #region Rodapé
        
        [Column("mostrar_quantidade_total")]
        [JsonProperty("mostrar_quantidade_total")]
        public bool MostrarQuantidadeTotal { get; set; }

        [Column("mostrar_valor_total")]
        [JsonProperty("mostrar_valor_total")]
        public bool MostrarValorTotal { get; set; }

        [Column("mostrar_peso_bruto_total")]
        [JsonProperty("mostrar_peso_bruto_total")]
        public bool MostrarPesoBrutoTotal { get; set; }

        /// <summary>
        /// This flag is stored and serialized as mostrar_total_sem_desconto, not under a key that
        /// matches the property name.
        /// </summary>
        [Column("mostrar_total_sem_desconto")]
        [JsonProperty("mostrar_total_sem_desconto")]
        public bool MostrarValorTotalSemDesconto { get; set; }

        [Column("mostrar_desconto_total")]
        [JsonProperty("mostrar_desconto_total")]
        public bool MostrarDescontoTotal { get; set; }

        [Column("mostrar_acrescimo_total")]
        [JsonProperty("mostrar_acrescimo_total")]
        public bool MostrarAcrescimoTotal { get; set; }

        [Column("mostrar_subtotal_sem_ipi")]
        [JsonProperty("mostrar_subtotal_sem_ipi")]
        public bool MostrarSubtotalSemIPI { get; set; }

        [Column("mostrar_valor_total_sem_ipi")]
        [JsonProperty("mostrar_valor_total_sem_ipi")]
        public bool MostrarValorTotalSemIPI { get; set; }

        [Column("mostrar_quantidade_estoque")]
        [JsonProperty("mostrar_quantidade_estoque")]
        public bool MostrarQuantidadeEstoque { get; set; }

        [Column("mostrar_quantidade_sem_estoque")]
        [JsonProperty("mostrar_quantidade_sem_estoque")]
        public bool MostrarQuantidadeSemEstoque { get; set; }



        [Column("mostrar_informacoes_adicionais_cliente")]
        [JsonProperty("mostrar_informacoes_adicionais_cliente")]
        public bool MostrarInformacoesAdicionaisCliente { get; set; }

        [Column("mostrar_razao_social_representada")]
        [JsonProperty("mostrar_razao_social_representada")]
        public bool MostrarRazaoSocialRepresentada { get; set; }

        [Column("mostrar_cnpj_representada")]
        [JsonProperty("mostrar_cnpj_representada")]
        public bool MostrarCnpjRepresentada { get; set; }

        [Column("mostrar_telefone_representada")]
        [JsonProperty("mostrar_telefone_representada")]
        public bool MostrarTelefoneRepresentada { get; set; }

        [Column("mostrar_email_representada")]
        [JsonProperty("mostrar_email_representada")]
        public bool MostrarEmailRepresentada { get; set; }

        [Column("mostrar_informacoes_adicionais_representada")]
        [JsonProperty("mostrar_informacoes_adicionais_representada")]
        public bool MostrarInformacoesAdicionaisRepresentada { get; set; }

        [Column("mostrar_informacoes_adicionais_transportadora")]
        [JsonProperty("mostrar_informacoes_adicionais_transportadora")]
        public bool MostrarInformacoesAdicionaisTransportadora { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        /// <summary>
        /// This is an integer key tagged with ReferenciaModel to point at Empresas.Empresa.
        /// </summary>
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresas.Empresa))]
        public int EmpresaID { get; set; }

        #endregion

        [Column("mostrar_informacoes_adicionais_produto")]
        [JsonProperty("mostrar_informacoes_adicionais_produto")]
        public bool MostrarInformacoesAdicionaisProduto { get; set; }

        [Column("mostrar_preco_liquido_com_impostos"), JsonProperty("mostrar_preco_liquido_com_impostos")]
        public bool MostrarPrecoLiquidoComImpostos { get; set; }

        /// <summary>
        /// Null means no value was set. Read it through ObterCasasDecimaisDoPreco rather than
        /// directly, because raw values below 2 are not used as they are.
        /// </summary>
        [Column("casas_decimais_do_preco_liquido")]
        [JsonProperty("casas_decimais_do_preco_liquido")]
        public int? CasasDecimaisDoPreco { get; set; }

        [Column("mostrar_quantidade_volumes")]
        [JsonProperty("mostrar_quantidade_volumes")]
        public bool MostrarQuantidadeVolumes { get; set; }

        [Column("mostrar_volume_total"), JsonProperty("mostrar_volume_total")]
        public bool MostrarVolumeTotal { get; set; }

        [Column("mostrar_valor_frete"), JsonProperty("mostrar_valor_frete")]
        public bool MostrarValorFrete { get; set; }

        #endregion

        #region Métodos

        /// <summary>
        /// Returns at least 2. Null becomes 0, and any value below 2, negatives included, is raised
        /// to 2: null gives 2, 1 gives 2, 4 gives 4.
        /// </summary>
        public int ObterCasasDecimaisDoPreco()
        {
            int casasDecimais = CasasDecimaisDoPreco ?? 0;
            if (casasDecimais < 2)
            {
                return 2;
            }

            return casasDecimais;
        }

        /// <summary>
        /// Builds one relative width per visible item column, in the fixed order of the checks
        /// below, so reordering the checks reorders the result. The tax columns also depend on the
        /// order: IPI appears only if pedido.possuiIPI() is true and ST only if pedido.PossuiST()
        /// is true, so a flag alone may not add a column. With constructor defaults and an order
        /// that has IPI but no ST, the result is [2.8, 0.55, 1, 1, 1, 0.7, 1].
        /// </summary>
        public float[] ProporcoesPedido(Pedido pedido)
        {
            List<float> proporcoes = new List<float>();

            // Code and description share one wide column, so either flag adds a single 2.8 entry,
            // and both together still add only one.
            if (MostrarCodigoProduto || MostrarDescricaoProduto)
                proporcoes.Add(2.8f);
            
            if (MostrarQuantidade)
                proporcoes.Add(0.55f);

            if (MostrarQuantidadeEstoque)
                proporcoes.Add(0.70f);
        
            if(MostrarQuantidadeSemEstoque)
                proporcoes.Add(0.70f);

            if (MostrarPrecoTabela)
                proporcoes.Add(1);

            if (MostrarDescontos)
                proporcoes.Add(1);

            if (MostrarAcrescimos)
                proporcoes.Add(1);

            if (MostrarPrecoLiquido)
                proporcoes.Add(1);

            if (MostrarIPI && pedido.possuiIPI())
                proporcoes.Add(0.7f);

            if (MostrarST && pedido.PossuiST())
                proporcoes.Add(0.7f);

            if (MostrarPrecoLiquidoComImpostos)
                proporcoes.Add(1);

            // The subtotal-without-IPI column is added only when its flag is on and the order has
            // IPI or ST.
            if (MostrarSubtotalSemIPI && (pedido.possuiIPI() || pedido.PossuiST()))
                proporcoes.Add(1);

            if (MostrarSubtotal)
                proporcoes.Add(1);

            return proporcoes.ToArray();
        }

        /// <summary>
        /// Returns a new sorted list and leaves the passed list untouched. OrdenacaoItem "1" sorts
        /// by name then code, "2" by code then name, and "3" by ascending ID. Any other value,
        /// including the default "0" and null, gives descending ID.
        /// </summary>
        public List<ItemPedido> ItensImpressao(List<ItemPedido> itens)
        {
            switch (OrdenacaoItem)
            {
                case "1":
                    return itens.OrderBy(item => item.ProdutoNome).ThenBy(item => item.ProdutoCodigo).ToList();
                case "2":
                    return itens.OrderBy(item => item.ProdutoCodigo).ThenBy(item => item.ProdutoNome).ToList();
                case "3":
                    return itens.OrderBy(item => item.ID).ToList();
                default:
                    // Reverse runs after a stable ascending sort, so items with equal IDs also
                    // come out in the reverse of their input order.
                    return itens.OrderBy(item => item.ID).Reverse().ToList();
            }
        }

        /// <summary>
        /// True when any of the five representada detail flags is on. It is not serialized, because
        /// it has no JsonProperty.
        /// </summary>
        public bool ExibirHeaderDeDetalhesDaRepresentada
        {
            get
            {
                return MostrarRazaoSocialRepresentada || MostrarCnpjRepresentada || MostrarTelefoneRepresentada || MostrarEmailRepresentada || MostrarInformacoesAdicionaisRepresentada;
            }
        }

        #endregion
    }
}
