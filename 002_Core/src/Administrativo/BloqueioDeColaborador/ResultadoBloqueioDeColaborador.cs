/*
 * Outcome of the collaborator-block check: the blocked flag plus an optional API message.
 */
namespace Core.Administrativo.BloqueioDeColaborador
{
	public record ResultadoBloqueioDeColaborador(bool IsBloqueado, string MensagemDeErro);
}
