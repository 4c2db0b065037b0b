/*
 * Defines one extra customer field as a row of the SQLite table vendas_campocustomcliente and as a
 * JSON object using the same snake_case names as the columns. Because of
 * MemberSerialization.OptIn, only members tagged with JsonProperty are read or written by
 * Json.NET. The field's list entries travel in Itens as CampoExtraClienteItemLista records, linked
 * back to this field by their CampoExtraId.
 */
using System;
using System.Collections.Generic;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;

using SQLite;
using Newtonsoft.Json;

namespace Core.Clientes.CamposExtras
{
    [Table("vendas_campocustomcliente")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CampoExtraCliente : ModelBase
    {
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("nome")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("tipo")]
        [JsonProperty("tipo")]
        public string Tipo { get; set; }

        [Column("obrigatorio")]
        [JsonProperty("obrigatorio")]
        public bool Obrigatorio { get; set; }

        [Column("exibir_no_b2b")]
        [JsonProperty("exibir_no_b2b")]
        public bool ExibirNoB2B { get; set; }

        [Column("lista_multipla")]
        [JsonProperty("lista_multipla")]
        public bool ListaMultipla { get; set; }

        [Column("formato")]
        [JsonProperty("formato")]
        public string Formato { get; set; }

        [Column("casas_decimais")]
        [JsonProperty("casas_decimais")]
        public int CasasDecimais { get; set; }

        [Column("informacoes_adicionais")]
        [JsonProperty("informacoes_adicionais")]
        public string InformacoesAdicionais { get; set; }
        [Column("ordem")]
        [JsonProperty("ordem")]
        public int Ordem { get; set; }
        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("data_criacao")]
        [JsonProperty("data_criacao")]
        public DateTime DataCriacao { get; set; }

        /// <summary>
        /// [Ignore] keeps SQLite from storing the list as a column, so it exists only in JSON under
        /// "itens"; ModeloAninhado names the child type and its CampoExtraId property as the link
        /// to this record.
        /// </summary>
        [Ignore]
        [JsonProperty("itens")]
        [ModelAninhado(typeof(CampoExtraClienteItemLista), nameof(CampoExtraClienteItemLista.CampoExtraId))]
        public List<CampoExtraClienteItemLista> Itens { get; set; }

    }
}
