/*
 * An id and name pair for selector lists, read from the id and nome columns.
 */
using SQLite;

namespace Core.Clientes.NovaEdicaoCliente.Models
{
    public class ItemSeletorDTO
    {
        [Column("id")] public int Id { get; set; }
        [Column("nome")] public string Nome { get; set; }
    }
}
