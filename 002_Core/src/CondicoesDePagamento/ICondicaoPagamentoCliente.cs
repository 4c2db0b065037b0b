/*
 * Links a payment condition to a client under a representada and empresa, with an Excluido flag.
 */
namespace Core.CondicoesDePagamento
{
    public interface ICondicaoPagamentoCliente
    {
        int ID { get; set; }
        int CondicaoPagamentoID { get; set; }
        int RepresentadaID { get; set; }
        int ClienteID { get; set; }
        int EmpresaID { get; set; }
        bool Excluido { get; set; }
    }
}
