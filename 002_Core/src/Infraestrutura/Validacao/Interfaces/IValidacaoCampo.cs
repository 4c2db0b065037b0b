/*
 * Checks one field's text and returns an ErroValidacao for the result.
 */
namespace Core.Infraestrutura.Validacao.Interfaces
{
    public interface IValidacaoCampo
    {
        ErroValidacao Validar(string dados);
    }
}
