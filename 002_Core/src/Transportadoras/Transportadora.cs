/*
 * Carrier model mapped to a SQLite table and synchronized as JSON. The database compares name,
 * city and state case-insensitively through NOCASE collation.
 */
using System.Collections.Generic;
using Core.Contatos;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Transportadoras
{
    [Table("transportadoras_transportadora")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Transportadora : ModelBase
    {
        /// <summary>
        /// Starts with an empty phone list, so callers can add phones without a null check.
        /// </summary>
        public Transportadora()
        {
            Telefones = new List<Telefone>();
        }

        [Column("nome")]
        [Collation("NOCASE")]
        [JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("cidade")]
        [Collation("NOCASE")]
        [JsonProperty("cidade")]
        public string Cidade { get; set; }

        [Column("estado")]
        [Collation("NOCASE")]
        [JsonProperty("estado")]
        public string Estado { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("informacoes_adicionais")]
        [JsonProperty("informacoes_adicionais")]
        public string InformacoesAdicionais { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        /// <summary>
        /// Not stored in the carrier table but still serialized. The nested-model attribute links
        /// each phone back through its TransportadoraID property.
        /// </summary>
        [Ignore]
        [JsonProperty("telefones")]
        [ModelAninhado(typeof(Telefone), "TransportadoraID")]
        public List<Telefone> Telefones { get; set; }

        /// <summary>
        /// The name is the display text in lists.
        /// </summary>
        public override string ToString()
        {
            return Nome;
        }
    }
}
