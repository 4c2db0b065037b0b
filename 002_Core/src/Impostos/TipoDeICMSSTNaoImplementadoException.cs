/*
 * Raised when an ICMS ST configuration's TipoST is neither "MVA" nor "PMC"; the message is fixed.
 */
namespace Core.Impostos
{
    public class TipoDeICMSSTNaoImplementadoException : System.Exception
    {
        public TipoDeICMSSTNaoImplementadoException() : base(
            string.Format("Tipo de ICMS ST não implementado."))
        {
        }
    }
}
