/*
 * Thrown by ValidarCampo when a value falls below the field's minimum or above its maximum.
 */
using System;

namespace Core.CasasDecimais
{
    public class ValorInvalidoException : Exception
    {
        public ValorInvalidoException(string mensagem) : base(mensagem)
        {}
    }
}
