/*
 * One option of a list custom field, stored in its own table and linked to its field by
 * CampoCustomId and company.
 */
using Core.Infraestrutura;
using Newtonsoft.Json;
using SQLite;

namespace Core.Pedidos.CamposCustom
{
    [Table("pedidos_campocustom_itemlista")]
    [JsonObject(MemberSerialization.OptIn)]
    public class CampoCustomItemLista : ModelBase
    {
        [Column("campo_custom_id"), JsonProperty("campo_custom_id")]
        public int CampoCustomId { get; set; }

        [Column("empresa_id"), JsonProperty("empresa_id")]
        public int EmpresaId { get; set; }

        [Column("valor"), JsonProperty("valor")]
        public string Valor { get; set; }

        /// <summary>
        /// Marks the option used as the default when CampoCustom.Duplicar cannot copy a list value.
        /// </summary>
        [Column("selecionado"), JsonProperty("selecionado")]
        public bool Selecionado { get; set; }

        /// <summary>
        /// Deleted options are kept so that existing order values still resolve.
        /// </summary>
        [Column("excluido"), JsonProperty("excluido")]
        public bool Excluido { get; set; }

        [Column("ordem"), JsonProperty("ordem")]
        public int Ordem { get; set; }
    }
}
