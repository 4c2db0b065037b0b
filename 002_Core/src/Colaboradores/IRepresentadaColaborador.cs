/*
 * A colaborador's commission and optional maximum discount at one representada.
 */
namespace Core.Colaboradores
{
    public interface IRepresentadaColaborador
    {
        int ColaboradorID { get; set; }
        int RepresentadaID { get; set; }
        decimal Comissao { get; set; }
        decimal? DescontoMaximo { get; set; }
    }
}
