/*
 * A payment condition for one representada, with an optional minimum value in ValorMinimo.
 */
namespace Core.CondicoesDePagamento
{
    public interface ICondicaoPagamento
    {
        int ID { get; set; }
        string Nome { get; set; }
        bool Excluido { get; set; }
        int EmpresaID { get; set; }
        int RepresentadaID { get; set; }
        decimal? ValorMinimo { get; set; }
    }
}
