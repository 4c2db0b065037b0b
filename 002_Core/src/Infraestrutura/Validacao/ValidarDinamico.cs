/*
 * Delegate form of field validation, with the same signature as IValidacaoCampo.Validar.
 */
namespace Core.Infraestrutura.Validacao
{
    public delegate ErroValidacao ValidarDinamico(string dados);
}
