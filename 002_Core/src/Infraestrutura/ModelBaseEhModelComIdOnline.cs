/*
 * True only for a non-null model with a positive ID that is not CadastradoOffline. For example, an
 * ID of 0 gives false.
 */
namespace Core.Infraestrutura
{
    public static class ModelBaseEhModelComIdOnline
    {
        public static bool EhModelComIdOnline(this ModelBase @this)
        {
            if (@this == null)
                return false;

            if (@this.ID <= 0)
                return false;

            return !@this.CadastradoOffline;
        }
    }
}
