/*
 * Kinds of custom field on the order editing screen, including read-only.
 */
namespace Core.Pedidos.CamposCustom
{
    public enum TiposCamposCustomEdicaoPedidoEnum
    {
        CampoTexto,
        CampoData,
        CampoNumerico,
        CampoHora,
        CampoLista,
        CampoSomenteLeitura
    }
}
