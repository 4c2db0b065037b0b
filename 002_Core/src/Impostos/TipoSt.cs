/*
 * String codes for the ST calculation basis, of the same type as IConfiguracaoICMSST.TipoST.
 */
namespace Core.Impostos
{
    public static class TipoSt
    {
        public const string MVA = "MVA";
        public const string PMC = "PMC";
    }
}
