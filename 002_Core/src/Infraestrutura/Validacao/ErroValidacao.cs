/*
 * Carries the message of a failed field validation. The validators here return it on failure and
 * null on success.
 */
namespace Core.Infraestrutura.Validacao
{
    public class ErroValidacao
    {
        public string Erro { get; private set; }

        public ErroValidacao(string erro)
        {
            Erro = erro;
        }
    }
}
