/*
 * Defines the atendimento result model and its SQLite gateway. The model is stored in the
 * clientes_resultadoatendimento table and serialized to JSON only through its JsonProperty
 * members. The gateway lists one empresa's results that are not soft-deleted; lookups by id come
 * from the Gateway base class.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;

namespace Core.Clientes.Atendimentos
{
    [Table("clientes_resultadoatendimento")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ResultadoAtendimento : ModelBase
    {
        [Column("data_criacao")]
        [JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }

        [Column("empresa_id")]
        [JsonProperty("empresa_id")]
        [ReferenciaModel(typeof(Empresa))]
        public int EmpresaId { get; set; }

        [Column("excluido")]
        [JsonProperty("excluido")]
        public bool Excluido { get; set; }

        /// <summary>
        /// NOCASE makes SQLite compare and sort names ignoring ASCII case.
        /// </summary>
        [Collation("NOCASE")]
        [Column("nome")]
        [JsonProperty("nome")]
        public string Nome { get; set; } = String.Empty;
    }

    public sealed class ResultadoAtendimentoGatewaySQLite : Gateway<ResultadoAtendimento>
    {
        public List<ResultadoAtendimento> ObterResultados(int empresaId)
        {
            // Rows flagged Excluido are left out of this list but stay in the table.
            return Filtrar(r => r.EmpresaId == empresaId && r.Excluido == false);
        }
    }
}
