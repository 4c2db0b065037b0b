/*
 * Asks the API whether the given app version must be updated on a platform.
 */
using Core.Infraestrutura.Requisicoes;
using System.Threading.Tasks;

namespace Core.Administrativo.Versionamento
{

	public static class ValidarVersaoDoApp
	{
		public static async Task<ValidacaoVersao> Executar(string versao, string plataforma)
		{
			var urlApi = await ObterUrlDaApi.ExecutarAsync();

			// The API URL must end in a slash; plataforma and versao are put into the query string
			// as given.
			var endpoint = $"{urlApi}validar-versao?plataforma={plataforma}&versao={versao}";

			var gatewayWebService = RequisicaoFlurl
				.Criar(endpoint)
				.AdicionarHeadersDeAutenticacao();

			return await gatewayWebService.GetJson<ValidacaoVersao>();
		}
	}
}
