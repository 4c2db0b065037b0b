/*
 * SQLite table row and JSON payload for one commercial policy. It holds validity dates, highlight
 * and promotion flags, the owning company and represented firm, an active flag, a display order,
 * and an in-memory list of rules. Because the JSON mode is opt-in, only members tagged with
 * JsonProperty are serialized.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Representadas;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Core.PoliticasComerciais
{
    [Table("politicas_comerciais_politica")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Politica : ModelBase, IPolitica
    {
        /// <summary>
        /// Regras has only a getter, so the constructor is the only place it gets a list. Callers
        /// add to this list rather than replacing it.
        /// </summary>
        public Politica()
        {
            Regras = new List<IRegra>();
        }

        [Column("nome"), JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("data_inicial"), JsonProperty("data_inicial")]
        public DateTime DataInicial { get; set; }

        [Column("data_final"), JsonProperty("data_final")]
        public DateTime DataFinal { get; set; }

        [Column("destaque"), JsonProperty("destaque")]
        public bool Destaque { get; set; }

        [Column("promocao"), JsonProperty("promocao")]
        public bool Promocao { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("representada_id"), JsonProperty("representada_id"), ReferenciaModel(typeof(Representada))]
        public int RepresentadaID { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("data_criacao"), JsonProperty("data_criacao")]
        public DateTime DataCriacao { get; set; }

        /// <summary>
        /// Regras is not a column; rules live in their own table and point back through PoliticaID.
        /// It also has no JsonProperty, so it is never serialized and stays empty until code fills
        /// it.
        /// </summary>
        [Ignore]
        public List<IRegra> Regras { get; }

        [Column("ativo"), JsonProperty("ativo")]
        public bool Ativo { get; set; }

        [Column("ordem"), JsonProperty("ordem")]
        public int Ordem { get; set; }

    }
}
