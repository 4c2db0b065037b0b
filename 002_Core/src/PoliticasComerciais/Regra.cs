/*
 * SQLite row and JSON payload for one rule of a commercial policy, linked to its policy through
 * PoliticaID and to a company through EmpresaID. Filters and escalation are stored as raw JSON
 * strings, and the getters at the end parse those strings each time they are read.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.PoliticasComerciais.DescontosEmLote;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System.Collections.Generic;

namespace Core.PoliticasComerciais
{
    [Table("politicas_comerciais_regra")]
    [JsonObject(MemberSerialization.OptIn)]
    public class Regra : ModelBase, IRegra
    {
        [Column("escopo"), JsonProperty("escopo")]
        public TipoEscopo Escopo { get; set; }

        [Column("tipo_desconto"), JsonProperty("tipo_desconto")]
        public TipoDesconto TipoDesconto { get; set; }

        [Column("tipo_minimo"), JsonProperty("tipo_minimo")]
        public TipoMinimo TipoMinimo { get; set; }

        [Column("editavel"), JsonProperty("editavel")]
        public bool Editavel { get; set; }

        /// <summary>
        /// Raw JSON array that is read back through the Filtro property.
        /// </summary>
        [Column("filtro_json"), JsonProperty("filtro_json")]
        public string FiltroJson { get; set; }

        [Column("escalonamento_json"), JsonProperty("escalonamento_json")]
        public string EscalonamentoJson { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("politica_id"), JsonProperty("politica_id"), ReferenciaModel(typeof(Politica))]
        public int PoliticaID { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("aplicavel_a_promocoes"), JsonProperty("aplicavel_a_promocoes")]
        public bool AplicavelAPromocoes { get; set; }

        [Column("movimenta_saldo_flex"), JsonProperty("movimenta_saldo_flex")]
        public bool MovimentaSaldoFlex { get; set; }

        /// <summary>
        /// Parsed anew on every read, so each access returns a fresh object, and edits to that
        /// object are not written back to EscalonamentoJson.
        /// </summary>
        [Ignore]
        public EscalonamentoPolitica EscalonamentoPolitica => JsonConvert.DeserializeObject<EscalonamentoPolitica>(EscalonamentoJson);


        [Ignore]
        public IEnumerable<IFiltroStruct> Filtro => JsonConvert.DeserializeObject<IEnumerable<FiltroStruct>>(FiltroJson);

        /// <summary>
        /// Reads the same column as EscalonamentoPolitica, but as a list. Which of the two parses
        /// depends on whether the stored JSON is an array or an object. Concrete struct types are
        /// deserialized because the deserializer cannot create instances of the interface types.
        /// </summary>
        [Ignore]
        public IEnumerable<IEscalonamentoStruct> Escalonamento => JsonConvert.DeserializeObject<IEnumerable<EscalonamentoStruct>>(EscalonamentoJson);
    }
}
