/*
 * Supplies the app's default file system path on the platform.
 */
namespace Core.Infraestrutura
{
    public interface ICaminhosDoSistema
    {
        string CaminhoPadraoDoSistema { get; }
    }
}
