/*
 * Adapts a caller-supplied ValidarDinamico function to IValidacaoCampo. Until a function is set,
 * every input passes, because null is returned.
 */
namespace Core.Infraestrutura.Validacao
{
    public delegate ErroValidacao ValidarDinamico(string valor);

    public class ValidacaoDinamico : Interfaces.IValidacaoCampo
    {
        public ValidarDinamico Funcao { private get; set; }

        public ErroValidacao Validar(string dados)
        {
            return Funcao?.Invoke(dados);
        }
    }
}
