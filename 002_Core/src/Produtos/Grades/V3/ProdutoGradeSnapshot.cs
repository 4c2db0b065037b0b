/*
 * Holds, for each product, a JSON list of the grade products grouped under it, each with an active
 * flag, and parses that list on demand.
 */
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Produtos.Grades.V3
{
    [Table("produto_grade_snapshot")]
    [JsonObject(MemberSerialization.OptIn)]
    public class ProdutoGradeSnapshot : Infraestrutura.ModelBase
    {
        [Column("produto_id"), ReferenciaModel(typeof(Produto)), JsonProperty("produto_id")]
        public int ProdutoId { get; set; }

        [Column("empresa_id"), ReferenciaModel(typeof(Empresas.Empresa)), JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        [Column("produto_grades"), JsonProperty("produto_grades")]
        public string ProdutoGrades { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("data_criacao"), JsonProperty("data_criacao")]
        public DateTime? DataCriacao { get; set; }

        /// <summary>
        /// Includes inactive entries; filter on Ativo through ListaProdutoGrades when only active
        /// ones matter.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<int> ProdutoGradesIds => ListaProdutoGrades.Select(item => item.ProdutoId).ToList();

        /// <summary>
        /// Deserialized once on first access and then cached, so later assignments to ProdutoGrades
        /// are not seen here or by ProdutoGradesIds.
        /// </summary>
        [Ignore]
        [JsonIgnore]
        public List<ProdutoGrade> ListaProdutoGrades => _listaProdutoGrades ??= JsonConvert.DeserializeObject<List<ProdutoGrade>>(ProdutoGrades);

        List<ProdutoGrade> _listaProdutoGrades;
    }

    /// <summary>
    /// One element of the produto_grades JSON, for example {"produto_id": 7, "ativo": true}.
    /// </summary>
    public struct ProdutoGrade
    {
        [JsonProperty("produto_id")]
        public int ProdutoId { get; set; }

        [JsonProperty("ativo")]
        public bool Ativo { get; set; }
    }
}
