/*
 * Reads the current account, its plan field alone, and the default representada ID.
 */
namespace Core.Empresas
{
    public interface IContaGateway
    {
        IConta ObterConta();
        string ObterCampoPlano();
        int ObterRepresentadaPadraoID();
    }
}
