/*
 * In-memory IRepresentadaColaborador with settable properties and no table or JSON mapping. The
 * constructor sets only the ids and the discount limit, and its defaults are 0, 0 and null.
 * Comissao keeps its default of 0 unless it is set afterwards.
 */
using Core.Representadas;

namespace Core.Colaboradores
{
    public class RepresentadaColaboradorStruct : IRepresentadaColaborador
    {
        public RepresentadaColaboradorStruct(int representadaID = 0, int colaboradorID = 0, decimal? descontoMaximo = null)
        {
            RepresentadaID = representadaID;
            ColaboradorID = colaboradorID;
            DescontoMaximo = descontoMaximo;
        }
        
        public int ColaboradorID { get; set; }
        public int RepresentadaID { get; set; }
        public decimal Comissao { get; set; }
        public decimal? DescontoMaximo { get; set; }
    }
}
