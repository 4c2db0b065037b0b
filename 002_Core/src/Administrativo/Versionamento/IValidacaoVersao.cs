/*
 * Result of an app version check: whether an update is required, and the current version.
 */
namespace Core.Administrativo.Versionamento
{
    public interface IValidacaoVersao
    {
        bool PrecisaAtualizar { get; }
        string VersaoAtual { get; }
    }
}
