/*
 * Links a price table to a client under a representada; TabelaPrecoID is nullable, so a link can
 * exist without a table.
 */
using Core.TabelasDePreco;

namespace Core.Clientes
{
    public interface IClienteTabelaPreco
    {
        int ID { get; set; }
        int EmpresaID { get; set; }
        int ClienteID { get; set; }
        int RepresentadaID { get; set; }
        int? TabelaPrecoID { get; set; }
        bool Excluido { get; set; }
    }
}
