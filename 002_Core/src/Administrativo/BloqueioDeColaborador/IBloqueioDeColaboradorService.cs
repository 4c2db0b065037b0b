/*
 * Contract for checking asynchronously whether the current collaborator is blocked.
 */
using System.Threading.Tasks;

namespace Core.Administrativo.BloqueioDeColaborador
{
	public interface IBloqueioDeColaboradorService
	{
		Task<ResultadoBloqueioDeColaborador> VerificarAsync();
	}
}
