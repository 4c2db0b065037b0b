/*
 * Treats custom fields as equal when their IDs match, so distinct instances with the same ID act
 * as one hashed key.
 */
using System.Collections.Generic;

namespace Core.Pedidos.CamposCustom
{
    public class EqualityComparer : IEqualityComparer<CampoCustom>
    {
        public bool Equals(CampoCustom x, CampoCustom y)
        {
            return x.ID == y.ID;
        }

        public int GetHashCode(CampoCustom obj)
        {
            return obj.ID.GetHashCode();
        }
    }
}
