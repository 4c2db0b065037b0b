/*
 * Profitability settings: the thresholds for the optimal, good and regular bands, the calculation
 * type, whether items rated bad are blocked, and the owning represented firm.
 */
namespace Core.Pedidos.Rentabilidade
{
    public interface IConfiguracaoRentabilidadeStruct
    {
        int ID { get; set; }
        decimal FaixaOtimo { get; set; }
        decimal FaixaBom { get; set; }
        decimal FaixaRegular { get; set; }
        TipoRentabilidadeEnum Tipo { get; set; }
        bool BloquearItensRuins { get; }
        int RepresentadaID { get; set; }
    }
}
