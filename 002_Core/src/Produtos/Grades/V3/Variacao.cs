/*
 * Stores a variation, per company and representada, that groups variation items and carries a
 * display order.
 */
using Core.Empresas;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;

namespace Core.Produtos.Grades.V3
{
    [Table("representadas_variacao")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Variacao : Infraestrutura.ModelBase
    {
        [Column("empresa_id"), ReferenciaModel(typeof(Empresa)), JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        [Column("representada_id"), ReferenciaModel(typeof(Representada)), JsonProperty("representada_id")]
        public int RepresentadaId { get; set; }

        [Column("nome"), JsonProperty("nome")]
        public string Nome { get; set; }

        /// <summary>
        /// Decides where this variation's group appears in ObterItensDeGradeV3UseCase's result;
        /// lower values come first.
        /// </summary>
        [Column("ordem"), JsonProperty("ordem")]
        public int Ordem { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("data_criacao"), JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }
    }
}
