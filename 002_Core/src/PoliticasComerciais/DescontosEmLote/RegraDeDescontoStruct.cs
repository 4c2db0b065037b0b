/*
 * Mutable discount rule record. Politica and PoliticaId are set independently, as are Filtro and
 * FiltroJson. CalculadoraDeSugestoes compares by PoliticaId and DescontoMaximo, and the batch use
 * case filters on Editavel and RegraId.
 */
using Core.PoliticasComerciais.Filtros;

namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class RegraDeDescontoStruct
    {
        public int RegraId { get; set; }
        public int ContaId { get; set; }
        public PoliticaDeDescontoStruct Politica { get; set; }
        public int PoliticaId { get; set; }
        public Filtro Filtro { get; set; }
        public decimal DescontoSugerido { get; set; }
        public decimal DescontoMaximo { get; set; }
        public bool Editavel { get; set; }
        public bool AplicavelAPromocoes { get; set; }
        public bool MovimentaSaldoFlex { get; set; }
        public string FiltroJson { get; set; }
    }
}
