/*
 * One tier of a rule: a minimum threshold and the discount it grants.
 */
namespace Core.PoliticasComerciais.DescontosEmLote
{
    public interface IEscalonamentoStruct
    {
        decimal Minimo { get; }

        decimal Desconto { get; }
    }
}
