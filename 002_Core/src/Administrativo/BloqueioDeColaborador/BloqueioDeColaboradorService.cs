/*
 * Checks whether the logged-in collaborator is blocked by calling the server and judging the
 * answer by its HTTP status.
 */
using System;
using System.Threading.Tasks;
using Core.Infraestrutura.MensagensDeApi;
using Core.Infraestrutura.Requisicoes;
using Core.Sincronizacao;

namespace Core.Administrativo.BloqueioDeColaborador
{
	public class BloqueioDeColaboradorService : IBloqueioDeColaboradorService
	{

		private const int TempoExpiracao = 20;
		private readonly RequisicaoFlurl _request;

		public BloqueioDeColaboradorService(RequisicaoFlurl request)
		{
			_request = request;
		}

		public async Task<ResultadoBloqueioDeColaborador> VerificarAsync()
		{

			try
			{
				_request.ComTimeout(TimeSpan.FromSeconds(TempoExpiracao)).AdicionarHeadersDeAutenticacao();
				var response = await _request.GetResponse();
				// A non-success status throws here and is handled by the catch; only a successful
				// response means not blocked.
				response.EnsureSuccessStatusCode();
				return new ResultadoBloqueioDeColaborador(false, null);
			}
			catch (Exception ex)
			{
				ResultadoMensagemDeApi resultado = await ObterErroDaApiUseCase.Executar(ex);
				// Only an API result with status ColaboradorBloqueado counts as blocked; a null
				// result or any other error gives not blocked, with the API message when there is
				// one.
				return new ResultadoBloqueioDeColaborador(resultado?.Status == StatusSincronizacao.ColaboradorBloqueado, resultado?.Mensagem);
			}

		}

	}
}
