/*
 * Validates a new account's sign-up data with the server and maps the reply to a
 * ResultadoCadastroConta. Connectivity is checked first; the data is then posted as JSON, and the
 * reply either reports success or is turned into per-field errors, with EmailExistente getting a
 * status of its own. Every exception gives the same connection-error result, and only exceptions
 * other than FalhaNaRequisicaoException are logged.
 */
using System.Threading.Tasks;
using Core.Sincronizacao;
using Core.Infraestrutura.Requisicoes;
using System;
using System.Linq;
using Core.Infraestrutura.Utils;

namespace Core.Administrativo.CriarConta
{

	public static class ValidarCadastroDaConta
	{
		public static async Task<ResultadoCadastroConta> Executar(DadosCadastro dadosCadastro)
		{
			if (!await PossuiConexaoComOServidor.Executar())
			{
				return new ResultadoCadastroConta(StatusSincronizacao.ErroConexao,
					"Por favor, verifique a conexão com a Internet.");
			}

			try
			{
				var retorno = await FazerRequisicao(dadosCadastro);

				if (retorno.Sucesso)
				{
					return new ResultadoCadastroConta(StatusSincronizacao.Sucesso,
						"Conta cadastrada com sucesso.");
				}

				return TratarErroNaRequisicao(retorno);
			}
			catch (Exception ex)
			{
				if (!(ex is FalhaNaRequisicaoException))
				{
					DevLogGateway.LogarErro(ex);
				}

				return new ResultadoCadastroConta(StatusSincronizacao.ErroConexao,
					"Por favor, verifique a conexão com a Internet.");
			}
		}

		private static async Task<RetornoValidarCadastroDeConta> FazerRequisicao(DadosCadastro dadosCadastro)
		{
			// The endpoint path is resolved against the API URL and passed through
			// GerarIdentificacaoMobile before the POST.
			var caminhoDoGateway = GerarIdentificacaoMobile.Executar(await ObterUrlDaApi.ExecutarAsync("/validar_cadastro_conta/"));
			var jsonRetId = GeradorDeJsonParaModelsDaSincronizacao.GerarJsonDadosDeCadastro(dadosCadastro);
			var retorno = await RequisicaoFlurl.Criar(caminhoDoGateway)
				.PostJson<RetornoValidarCadastroDeConta>(jsonRetId);
			return retorno;
		}

		private static ResultadoCadastroConta TratarErroNaRequisicao(RetornoValidarCadastroDeConta retorno)
		{
			// Keeps only the first message for each field, e.g. {"email": ["a", "b"]} becomes
			// {"email": "a"}.
			var errosFormColaborador = retorno.ErrosFormColaborador.ToDictionary(a=>a.Key, 
				b=> b.Value.First());
			if (retorno.EmailExistente)
			{
				return new ResultadoCadastroConta(StatusSincronizacao.EmailExistente, "Erro de cadastro", errosFormColaborador);
			}

			return new ResultadoCadastroConta(StatusSincronizacao.ErroCadastroConta, "Erro de cadastro", errosFormColaborador);
		}
	}
}
