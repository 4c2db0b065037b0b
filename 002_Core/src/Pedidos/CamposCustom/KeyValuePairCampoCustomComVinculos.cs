/*
 * Names the parts of a field-to-links pair: Campo returns the key, the custom field, and Vinculos
 * returns its value, the order links.
 */
using System.Collections.Generic;

namespace Core.Pedidos.CamposCustom
{
    public static class KeyValuePairCampoCustomComVinculos
    {
        public static CampoCustom Campo(this KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> @this)
        {
            return @this.Key;
        }

        public static IEnumerable<CampoCustomPedido> Vinculos(this KeyValuePair<CampoCustom, IEnumerable<CampoCustomPedido>> @this)
        {
            return @this.Value;
        }
    }
}
