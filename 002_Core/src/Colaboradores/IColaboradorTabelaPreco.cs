/*
 * Links a colaborador to a price table under a representada; TabelaID is nullable.
 */
namespace Core.Colaboradores
{
    public interface IColaboradorTabelaPreco
    {
        int ID { get; set; }
        int ColaboradorID { get; set; }
        int? TabelaID { get; set; }
        int RepresentadaID { get; set; }
        int EmpresaID { get; set; }
        bool Excluido { get; set; }
    }
}
