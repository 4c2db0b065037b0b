/*
 * Single call, with no inputs, that checks whether a representada is available.
 */
namespace Core.Empresas.UseCases
{
    public interface IPossuiRepresentadaUseCase
    {
        bool Executar();
    }
}
