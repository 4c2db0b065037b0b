/*
 * Contract for checking an app version on a platform asynchronously.
 */
using System.Threading.Tasks;

namespace Core.Administrativo.Versionamento
{
	public interface IValidarVersaoGateway
	{
		Task<IValidacaoVersao> ValidarVersaoDoApp(string versao, string plataforma);
	}
}
