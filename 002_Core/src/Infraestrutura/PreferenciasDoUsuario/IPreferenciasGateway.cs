/*
 * Reads one stored preference by key and clears them all, returning a bool.
 */
namespace Core.Infraestrutura.PreferenciasDoUsuario
{
    public interface IPreferenciasGateway
    {
        Preferencias ObterPreferencia(string chave);

        bool Limpar();
    }
}
