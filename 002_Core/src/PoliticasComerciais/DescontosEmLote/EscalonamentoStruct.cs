/*
 * Mutable pair of Minimo and Desconto values implementing IEscalonamentoStruct.
 */
namespace Core.PoliticasComerciais.DescontosEmLote
{
    public class EscalonamentoStruct: IEscalonamentoStruct
    {
        public decimal Minimo { get; set; }

        public decimal Desconto { get; set; }
    }
}
