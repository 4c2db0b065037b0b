/*
 * Creates the collaborator-block service with a request to the API's verificar-bloqueio/ path,
 * passed through GerarIdentificacaoMobile.
 */
using Core.Infraestrutura.Requisicoes;

namespace Core.Administrativo.BloqueioDeColaborador
{
	public static class BloqueioDeColaboradorServiceFactory
	{
		public static IBloqueioDeColaboradorService Make()
		{
			var restClient = RequisicaoFlurl.Criar(GerarIdentificacaoMobile.Executar(ObterUrlDaApi.Executar("verificar-bloqueio/")));
			return new BloqueioDeColaboradorService(restClient);
		}
	}
}
