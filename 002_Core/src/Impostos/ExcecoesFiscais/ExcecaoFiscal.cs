/*
 * Fiscal exception row of the SQLite table impostos_excecaofiscal, exchanged as JSON through only
 * the members marked JsonProperty. Nome compares case-insensitively in SQLite, starts empty rather
 * than null and is what ToString returns; EmpresaID points at an Empresa record.
 */
using Core.Empresas;
using Core.Infraestrutura;
using Core.Sincronizacao;
using Newtonsoft.Json;
using SQLite;

namespace Core.Impostos.ExcecoesFiscais
{
    [Table("impostos_excecaofiscal"), JsonObject(MemberSerialization.OptIn)]
    public class ExcecaoFiscal : ModelBase, IExcecaoFiscal
    {
        public ExcecaoFiscal()
        {
            Nome = string.Empty;
        }

        [Column("nome"), Collation("NOCASE"), JsonProperty("nome")]
        public string Nome { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id"), ReferenciaModel(typeof(Empresa))]
        public int EmpresaID { get; set; }

        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        public override string ToString()
        {
            return Nome;
        }
    }
}
