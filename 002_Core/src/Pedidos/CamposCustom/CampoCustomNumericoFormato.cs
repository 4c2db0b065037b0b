/*
 * Display format of a numeric custom field: plain, money or percentage.
 */
namespace Core.Pedidos.CamposCustom
{
    public enum CampoCustomNumericoFormato
    {
        SemFormatacao,
        Monetario,
        Porcentagem
    }
}
