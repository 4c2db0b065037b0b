/*
 * Table row for one stored preference. Chave is indexed for lookup by key, and Valor keeps every
 * value as text.
 */
using SQLite;

namespace Core.Infraestrutura.PreferenciasDoUsuario
{
    [Table("preferencias")]
    public class Preferencias : ModelBaseMulticonta
    {
        [Column("chave"), Indexed]
        public string Chave { get; set; }

        [Column("valor")]
        public string Valor { get; set; }
    }
}
