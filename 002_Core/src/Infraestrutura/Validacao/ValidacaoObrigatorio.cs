/*
 * Required-field check for text and for collections. Non-blank text or a non-empty sequence passes
 * with null. Null, whitespace, null sequences and empty sequences all get the same error.
 * ErroValidacao creates a new instance on each read, so callers never share one object.
 */
using System.Collections.Generic;

namespace Core.Infraestrutura.Validacao
{
    public class ValidacaoObrigatorio : Interfaces.IValidacaoCampo
    {
        public ErroValidacao Validar(string dados)
        {
            if (!string.IsNullOrWhiteSpace(dados))
                return null;

            return ErroValidacao;
        }

        public ErroValidacao Validar(IEnumerable<object> dados)
        {
            if (dados == null)
                return ErroValidacao;

            if (!dados.None())
                return null;

            return ErroValidacao;
        }

        public static ErroValidacao ErroValidacao
        {
            get
            {
                return new ErroValidacao("Este campo é obrigatório.");
            }
        }
    }
}
