/*
 * Generic key/value preference store; Get takes a default value alongside the key.
 */
namespace Core.Infraestrutura.Preferencias
{
    public interface IPreferencias
    {
        T Get<T>(string chave, T valorPadrao);

        void Set<T>(string chave, T valor);

        bool ContainsKey(string chave);

        void Remove(string chave);

        void Clear();
    }
}
