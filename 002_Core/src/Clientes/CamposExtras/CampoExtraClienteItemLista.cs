/*
 * Describes one list entry of a CampoExtraCliente, stored in table
 * vendas_campocustomclienteitemlista and exchanged as JSON with the same key names; being opt-in,
 * only JsonProperty members serialize.
 */
using System;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;

using SQLite;
using Newtonsoft.Json;

namespace Core.Clientes.CamposExtras
{
    [Table("vendas_campocustomclienteitemlista")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CampoExtraClienteItemLista : ModelBase
    {
        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        /// <summary>
        /// Column and JSON key are campo_custom_id though the property is CampoExtraId; raw SQL
        /// must use the column name, while CampoExtraCliente.Itens refers to the property name.
        /// </summary>
        [Column("campo_custom_id")]
        [JsonProperty("campo_custom_id")]
        [ReferenciaModel(typeof(CampoExtraCliente))]
        public int CampoExtraId { get; set; }

        [Column("valor")]
        [JsonProperty("valor")]
        public string Valor { get; set; }

        [Column("ordem")]
        [JsonProperty("ordem")]
        public int Ordem { get; set; }

        [Column("selecionado")]
        [JsonProperty("selecionado")]
        public bool Selecionado { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }
        [Column("data_criacao")]
        [JsonProperty("data_criacao")]
        public DateTime DataCriacao { get; set; }
    }
}
