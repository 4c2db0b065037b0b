/*
 * Drives login, first access, account signup and switching between accounts stored on the device,
 * and reports each outcome through callbacks from the caller. Sessao.sessao and the local
 * databases are the shared state: a sync fills the local data, GravarColaboradorLogado writes who
 * logged in onto the company row, and IniciarSessao reads it back. Most sync paths open a progress
 * dialog and attach the progress helper to the static SincronizadorBase.ProgressoSincronizacao
 * event for the call, then close and detach afterwards. Login runs through ValidarEmailSenha, then
 * ResultadoValidarEmailSenha, then either company selection or SincronizarDados followed by
 * ResultadoSincronizarInicial.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core.Administrativo.CriarConta;
using Core.Colaboradores;
using Core.Configuracoes;
using Core.Empresas;
using Core.Infraestrutura;
using Core.Infraestrutura.Database;
using Core.Infraestrutura.Preferencias;
using Core.Infraestrutura.Requisicoes;
using Core.Infraestrutura.Utils;
using Core.Metricas;
using Core.Metricas.Interfaces;
using Core.Pedidos;
using Core.Sincronizacao;

namespace Core.Administrativo
{
	/// <summary>
	/// Classe com as lógicas para o login
	/// </summary>
	public class LoginController
	{
		/// <summary>
		/// Forwards sync progress to the device context; its handler is added to and removed from
		/// the static progress event around each sync.
		/// </summary>
		private readonly ProgressoSincronizacaoHelper _progressoSincronizacaoHelper;
		private readonly IDeviceContext _context;
		/// <summary>
		/// Passed to every Sincronizador created here, so exceptions raised during a sync reach
		/// whoever built this controller.
		/// </summary>
		private readonly Action<Exception> _actionExceptionSincronizador;
		private readonly ConfiguracoesGateway _configuracoesGateway;
		/// <summary>
		/// Optional for the login metrics event and for logout, which skip it when null, but it
		/// must be assigned before CadastrarConta reaches a successful signup, since that path
		/// calls it directly.
		/// </summary>
		public IMetricas Metricas;

		/// <summary>
		/// Created on the first metrics event and reused afterwards.
		/// </summary>
		private ColaboradorGatewaySQLite _colaboradorGatewaySqlite;

		public LoginController(IDeviceContext context, Action<Exception> excessoesSincronizador)
		{
			_context = context;
			_progressoSincronizacaoHelper = new ProgressoSincronizacaoHelper(_context);
			_actionExceptionSincronizador = excessoesSincronizador;
			_configuracoesGateway = new ConfiguracoesGateway();
		}

		/// <summary>
		/// <para>
		/// Verifica se é o primeiro acesso a conta e se a sincronização está em dia.
		/// Também verifica se o banco de dados está corrompido antes de iniciar a sessão.
		/// </para>
		/// </summary>
		/// <returns>
		/// Retorna os resultados do seguinte modo:
		/// <para>
		/// <para>Para assim que achar uma resposta para a pergunta, sendo essa a ordem:</para>
		/// <list type="number">
		/// <item>Se o banco estiver corrompido e for recriado com sucesso, executa a action cbObrigarSincronizacao;</item>
		/// <item>Verifica se foi o primeiro login, se sim executa a action cbPrimeiroLogin;</item>
		/// <item>Verifica se os dados foram sincronizados dentro dos dias configurados, se não (e com internet) executa a action cbObrigarSincronizacao;</item>
		/// <item>Caso contrário executa a action cbIniciarAplicativo, informando se há cache de pedidos do catálogo.</item>
		/// </list>
		/// </para>
		/// </returns>
		public async Task VerificarSessaoAsync(Action<bool, int, int> cbIniciarAplicativo, Action cbPrimeiroLogin,
			Action cbObrigarSincronizacao, int indexTab, IConexaoInternet conexaoInternet, IPreferencias preferencias)
		{
			// The database instance must exist before the session reads from it.
			MobileBD.IniciarInstancia();
			// Records whether a session was already in place; false leads to the first-login
			// callback below, unless a corrupted database is recreated first.
			var sessaoJaFoiIniciada = Sessao.sessao.IniciarSessao();
			
			// The integrity check runs at most once per day, using the stored date of the last
			// check, and is skipped while no database exists yet.
			if (NaoVerificouIntegridadeDoBancoHoje(preferencias, "DataVerificacaoIntegridadeBanco") &&
			    MobileBD.TemBancoCriado())
			{
				var resultadoIntegridadeDoBanco = MobileBD.ObterResultadoDeIntegridadeDoBancoAtual();
				// The date is saved before the result is acted on, so a failed recreation is not
				// attempted again on the same day.
				preferencias.Set("DataVerificacaoIntegridadeBanco", DateTime.Today);
				
				if (resultadoIntegridadeDoBanco.EstaCorrompido)
				{
					DevLogGateway.LogarErro(new Exception("Banco de dados corrompido"),
						new Dictionary<string, string>()
						{
							{"empresa_id", Sessao.sessao.EmpresaLogada.ID.ToString()},
							{"colaborador_id", Sessao.sessao.ColaboradorId.ToString()}
						});
					
					// If recreation fails, flow falls through to the normal session checks with
					// the existing database.
					var recriouBancoComSucesso = await RecriarBancoCorrompidoUsecaseFactory.Make(conexaoInternet).Executar();
					
					if (recriouBancoComSucesso)
					{
						// After a successful recreation the caller is told to force a sync, and no
						// other check is evaluated.
						cbObrigarSincronizacao();
						return;
					}
				}
			}
			
			if (!sessaoJaFoiIniciada)
			{
				cbPrimeiroLogin();
				return;
			}

			// The configuration key is per company; for example, company 42 gives
			// DIAS_PARA_EXIGIR_SINCRONIZACAO_NOS_APPS_42.
			var dias = string.Format("{0}{1}", "DIAS_PARA_EXIGIR_SINCRONIZACAO_NOS_APPS_", Sessao.sessao.EmpresaLogada.ID);

			var diasExibirSincronizacao = _configuracoesGateway.BuscarDiasParaExibirSincronizacao(dias, Sessao.sessao.EmpresaLogada.ID);
			// Zero or less means no limit is configured, and a sync is never forced here.
			var possuiConfiguracao = diasExibirSincronizacao > 0;

			// Whole days between today and the date of the last sync, with time of day ignored; a
			// last sync seven days ago gives 7, which forces a sync when the limit is 7 or less
			// and there is a connection.
			var diasSemSincronizar = (int) DateTime.Today.Subtract(Sessao.sessao.EmpresaLogada.DataUltimaSincronizacao.Date).TotalDays;
			// Without internet the app starts normally, even when the limit has been passed.
			if (possuiConfiguracao && diasSemSincronizar >= diasExibirSincronizacao && conexaoInternet.PossuiConexaoInternet())
				cbObrigarSincronizacao();
			else
				cbIniciarAplicativo(Sessao.sessao.EmpresaLogada.CachePedidoCatalogo > 0, Sessao.sessao.EmpresaLogada.CachePedidoCatalogo, indexTab);
		}
		

		private static bool NaoVerificouIntegridadeDoBancoHoje(IPreferencias preferencias, string chaveDataVerificacaoIntegridadeBanco)
		{
			// A missing preference defaults to yesterday, so on a device with no stored check this
			// reports that no check has happened today.
			return preferencias.Get(chaveDataVerificacaoIntegridadeBanco, DateTime.Today.AddDays(-1)) != DateTime.Today;
		}

		/// <summary>
		/// Faz o login na primeira sincronização
		/// </summary>
		public async Task ValidarEmailSenha(string email, string senha, bool primeiroLogin, Action<List<ColaboradorMulticonta>> cbEscolherEmpresas,
			Action<bool> cbReiniciarAplicativo, Action cbFinalizarAtualizacaoSenha, Action<ResultadoSincronizacao> cbErro,
			Action<ColaboradorMulticonta> apresentarNovoSincronizador = null)
		{
			// The dialog covers only the multi-account query and is closed before the result is
			// handled.
			_context.IniciarDialogProgresso(null, "Iniciando...");

			// Credentials travel as a single encoded email-and-password value, the same form
			// stored on company and account rows.
			var sincronizador = new Sincronizador(Formatacao.CodificarEmailSenha(email, senha), _actionExceptionSincronizador);

			SincronizadorBase.ProgressoSincronizacao += _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;

			// Asks for every company this login can enter; only a ResultadoValidarEmailSenha
			// result carries that list.
			var resultadoSincronizacao = await sincronizador.SincronizarMultiContas();

			// A short pause before the dialog closes; the same 500 ms delay follows every sync in
			// this class.
			await Task.Delay(TimeSpan.FromMilliseconds(500));
			_context.FecharDialogProgresso();

			if (resultadoSincronizacao is ResultadoValidarEmailSenha resultado)
			{
				await ResultadoValidarEmailSenha(email, senha, primeiroLogin, resultado, cbEscolherEmpresas, cbReiniciarAplicativo, cbFinalizarAtualizacaoSenha	, cbErro, apresentarNovoSincronizador);
			}
			else
			{
				cbErro(resultadoSincronizacao);
			}

			// Stays attached while result handling runs nested syncs; those add and remove the
			// same handler themselves, which leaves this subscription in place until here.
			SincronizadorBase.ProgressoSincronizacao -= _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;
		}

		private async Task ResultadoValidarEmailSenha(string email, string senha, bool primeiroLogin,
			ResultadoValidarEmailSenha resultado, Action<List<ColaboradorMulticonta>> cbEscolherEmpresas, Action<bool> cbReiniciarAplicativo, Action cbFinalizarAtualizacaoSenha
			, Action<ResultadoSincronizacao> cbErro, Action<ColaboradorMulticonta> apresentarNovoSincronizador = null)
		{
			// Companies not released for this collaborator are dropped first, so every branch
			// below counts only the filtered list.
			resultado.EmpresasValidas = ColaboradorMulticonta.FiltrarLiberados(resultado.EmpresasValidas);
			
			if (resultado.Status == StatusSincronizacao.Sucesso)
			{
				// Exactly one company skips the selection screen; a successful result with zero or
				// several companies goes to cbEscolherEmpresas, even when the list is empty.
				if (resultado.EmpresasValidas.Count == 1)
				{
					if (primeiroLogin)
					{
						var colaboradorMulticonta = resultado.EmpresasValidas.First();
						
						// The session must point at the chosen company before the sync below,
						// which fills that company's data.
						Sessao.sessao.IniciarSessaoPrimeiroLogin(colaboradorMulticonta);

						if (apresentarNovoSincronizador != null)
						{
							// When this callback is given, the caller handles the sync itself and
							// this method runs none.
							apresentarNovoSincronizador(colaboradorMulticonta);
						}
						else
						{
							var resultadoSincronizacao = await SincronizarDados(Formatacao.CodificarEmailSenha(email, senha));
							await ResultadoSincronizarInicial(email, senha, resultadoSincronizacao, cbReiniciarAplicativo, cbFinalizarAtualizacaoSenha, cbErro);
						}
					}
					else
					{
						// Not a first login, so only the logged collaborator is checked against
						// local data.
						await VerificarLoginColaborador(email, senha, cbReiniciarAplicativo, cbFinalizarAtualizacaoSenha, cbErro);
					}
				}
				else
				{
					cbEscolherEmpresas(resultado.EmpresasValidas);
				}
			}
			else if (resultado.EmpresasValidas.Count > 0)
			{
				cbEscolherEmpresas(resultado.EmpresasValidas);
			}
			else
			{
				cbErro(resultado);
			}
		}

		public void EmpresaSelecionada(string email, string senha, ColaboradorMulticonta colaboradorMulticonta, Action<bool> cbReiniciarAplicativo, Action cbFinalizarAtualizacaoSenha, Action<ResultadoSincronizacao>cbErro)
		{
			// The restart callback always receives false on this path.
			AtivarColaboradorMulticonta(colaboradorMulticonta, () => cbReiniciarAplicativo(false), cbErro);
		}

		private async Task ResultadoSincronizarInicial(string email, string senha, ResultadoSincronizacao resultado, Action<bool> cbReiniciarAplicativo, Action cbFinalizarAtualizacaoSenha, Action<ResultadoSincronizacao> cbErro)
		{
			if (resultado.Status == StatusSincronizacao.Sucesso)
			{
				// Success goes back to collaborator verification, which can now look up the synced
				// data.
				await VerificarLoginColaborador(email, senha, cbReiniciarAplicativo, cbFinalizarAtualizacaoSenha, cbErro);
			}
			else if (resultado.Status == StatusSincronizacao.EmpresaBloqueada)
			{
				// For a blocked company, the account row in use is deleted from the account list
				// and the session is cleared before the error is reported.
				var colaboradorLogado = ColaboradorMulticonta.BuscarColaboradorEmUso();
				if (colaboradorLogado != null)
				{
					MulticontasBD.bd.DeleteItem<ColaboradorMulticonta>(colaboradorLogado.ID);
				}

				Sessao.sessao.ReiniciarSessao();
				cbErro(resultado);
			}
			else if (resultado.Status == StatusSincronizacao.ColaboradorBloqueado)
			{
				// For a blocked collaborator, every account is logged out and the error is
				// reported as the last step of the logout.
				FazerLogout(() => cbErro(resultado));
			}
			else
			{
				// Any other status clears the session and passes the result on unchanged.
				Sessao.sessao.ReiniciarSessao();
				cbErro(resultado);
			}
		}

		private async Task VerificarLoginColaborador(string email, string senha, Action<bool> cbReiniciarAplicativo, Action cbFinalizarAtualizacaoSenha, Action<ResultadoSincronizacao> cbErro)
		{
			// When the collaborator is not yet in the local database, a full sync is run and this
			// check repeats through ResultadoSincronizarInicial; if the email is still not found
			// after a successful sync, the error callback runs.
			if (GravarColaboradorLogado(email, senha))
			{
				// Read before IniciarSessao, which reloads the session from the company row that
				// was just written; 0 means no collaborator was in session.
				var colaboradorIdAntes = Sessao.sessao.ColaboradorId;
				Sessao.sessao.IniciarSessao();
				var primeiroLogin = colaboradorIdAntes == 0;
				// Example: id 5 before and 7 after means a different user; 0 before means a first
				// login, and the restart flag passed below is then false.
				var trocouUsuario = colaboradorIdAntes != Sessao.sessao.ColaboradorId;
				
				if (primeiroLogin || trocouUsuario)
				{
					// Refreshes the account list; when there is no server connection,
					// SincronizarMulticontas returns early and cbReiniciarAplicativo is never
					// called.
					await SincronizarMulticontas(() => { }, res =>
					{
						Sessao.sessao.ReiniciarSessao();
						var reiniciarAplicativo = trocouUsuario && !primeiroLogin;
						cbReiniciarAplicativo(reiniciarAplicativo);
					});
				}
				else
				{
					// The same collaborator is back with no change, so this finishes a password
					// update without a sync.
					cbFinalizarAtualizacaoSenha();
				}
			}
			else
			{
				var resultadoSincronizacao = await SincronizarDados(Formatacao.CodificarEmailSenha(email, senha));
				// A successful sync that still leaves the email missing means the credentials
				// synced but match no local collaborator.
				if (resultadoSincronizacao.Status == StatusSincronizacao.Sucesso && !GravarColaboradorLogado(email, senha))
				{
					Sessao.sessao.ReiniciarSessao();
					// The sync's own message tells of success, so the error carries one of its own.
					cbErro(new ResultadoSincronizacao(StatusSincronizacao.ErroLogin, "E-mail ou senha incorretos"));
					return;
				}
				await ResultadoSincronizarInicial(email, senha, resultadoSincronizacao, cbReiniciarAplicativo, cbFinalizarAtualizacaoSenha, cbErro);
			}
		}
		
		/// <summary>
		/// Looks the email up among the synced collaborators. When it is found, the method writes
		/// its id and the encoded credentials to the logged company and returns true; otherwise it
		/// writes nothing and returns false.
		/// </summary>
		private bool GravarColaboradorLogado(string email, string senha)
		{
			// Requires the logged company's row to already exist locally.
			var empresa = MobileBD.bd.GetItem<Empresa>(Sessao.sessao.EmpresaLogada.ID);
			var gatewaySQLite = ColaboradorGatewaySQLiteFactory.Make();
			var colaborador = gatewaySQLite.BuscarPorEmail(email);
	
			if (colaborador == null)
				return false;

			empresa.ColaboradorLogadoID = colaborador.ID;
			empresa.EmailSenhaCodificado = Formatacao.CodificarEmailSenha(email, senha);
	
			MobileBD.bd.SaveItem(empresa);
	
			return true;
		}
		
		public async Task CadastrarConta(DadosCadastro dadosCadastro, Action<bool> cbReiniciarAplicativo, Action cbFinalizarAtualizacaoSenha, Action<ResultadoSincronizacao> cbErro, Action<ResultadoCadastroConta> cbMostrarErros)
		{
			_context.IniciarDialogProgresso(null, "Iniciando...");
	
			// The signup request is sent with the credentials stored on the currently logged
			// company, not those of the new account.
			var sincronizador = new Sincronizador(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado, _actionExceptionSincronizador);
	
			SincronizadorBase.ProgressoSincronizacao += _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;
	
			var resultadoCadastro = await sincronizador.CadastrarContaResumido(dadosCadastro);

			await Task.Delay(TimeSpan.FromMilliseconds(500));
			_context.FecharDialogProgresso();
			
			switch (resultadoCadastro.Status)
			{
				case StatusSincronizacao.Sucesso:
					// Builds the account row from the ids the server returned, so a session can
					// start for the new company before its first sync.
					var colaboradorMulticonta = new ColaboradorMulticonta()
					{
						ID = resultadoCadastro.ColaboradorId,
						EmpresaID = resultadoCadastro.EmpresaId,
						Email = dadosCadastro.Email,
						EmailSenhaCodificado = Formatacao.CodificarEmailSenha(dadosCadastro.Email, dadosCadastro.Senha),
					};
					Metricas.DefinirUserProperties(resultadoCadastro.EmpresaId, resultadoCadastro.ColaboradorId, email: dadosCadastro.Email);
					// Perfil must hold a value on this path; it is cast to the metrics profile
					// type.
					Metricas.LogarEventoFimCadastroTrial((InformacoesEmpresa.Perfil)dadosCadastro.Perfil.Value);
					PerfilNovaConta perfilNovaConta = new PerfilNovaConta(dadosCadastro.Perfil);
					if (perfilNovaConta.PerfilCorreto()) Metricas.LogarEvento("criou_conta_perfil_correto");
					Sessao.sessao.IniciarSessaoPrimeiroLogin(colaboradorMulticonta);

					var resultadoSincronizacao = await SincronizarDados(Formatacao.CodificarEmailSenha(dadosCadastro.Email, dadosCadastro.Senha));
					await ResultadoSincronizarInicial(dadosCadastro.Email, dadosCadastro.Senha, resultadoSincronizacao, cbReiniciarAplicativo, cbFinalizarAtualizacaoSenha, cbErro);
					break;
				
				// These two statuses go to cbMostrarErros so the form can show them; every other
				// non-success status goes to cbErro.
				case StatusSincronizacao.ErroCadastroConta:
				case StatusSincronizacao.EmailExistente:
					cbMostrarErros(resultadoCadastro);
					break;

				default:
					cbErro(resultadoCadastro);
					break;
			}
			
			SincronizadorBase.ProgressoSincronizacao -= _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;
		}
				
		public async Task ValidarCadastro(DadosCadastro dadosCadastro, Action<ResultadoSincronizacao> resultadoValidacao)
		{
			_context.IniciarDialogProgresso(null, "Iniciando...");
			SincronizadorBase.ProgressoSincronizacao += _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;
	
			// Progress raised during validation reaches the dialog through the handler attached
			// above.
			var validacaoResultado = await ValidarCadastroDaConta.Executar(dadosCadastro);
			
			await Task.Delay(TimeSpan.FromMilliseconds(500));
			_context.FecharDialogProgresso();
			
			SincronizadorBase.ProgressoSincronizacao -= _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;
			
			// Runs only after the dialog has closed and the handler has been detached.
			resultadoValidacao(validacaoResultado);
		}

		/// <summary>
		/// Runs a full data sync with the given encoded credentials and returns the result instead
		/// of using callbacks; the login and signup flows pass it on to
		/// ResultadoSincronizarInicial.
		/// </summary>
		public async Task<ResultadoSincronizacao> SincronizarDados(string authBasic)
		{
			_context.IniciarDialogProgresso(null, "Iniciando...");

			var sincronizador = new Sincronizador(authBasic, _actionExceptionSincronizador);

			SincronizadorBase.ProgressoSincronizacao += _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;

			var resultadoSincronizacao = await sincronizador.SincronizarModels();
			// The login metrics event follows every sync, whatever its status, and looks up the
			// collaborator currently in session.
			EnviarEventoDeLoginParaFirebase();

			await Task.Delay(TimeSpan.FromMilliseconds(500));
			_context.FecharDialogProgresso();

			SincronizadorBase.ProgressoSincronizacao -= _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;

			return resultadoSincronizacao;
		}

		private void EnviarEventoDeLoginParaFirebase()
		{
			if (Metricas == null)
			{
				return;
			}
			
			if (_colaboradorGatewaySqlite == null)
			{
				_colaboradorGatewaySqlite = ColaboradorGatewaySQLiteFactory.Make();
			}
			
			// No event is sent when the session's collaborator is not in the local database.
			var colaborador = _colaboradorGatewaySqlite.ObterPorID(Sessao.sessao.ColaboradorId);
			
			if (colaborador == null)
			{
				return;
			}

			Metricas.DefinirUserProperties(colaborador.EmpresaID, colaborador.ID, colaborador.Email, Sessao.sessao.EmpresaLogada.IsCliente);
			Metricas.LogarEventoSincronizacao();
		}

		public async Task EnviarPedidoOnline(Pedido pedido, Action<ResultadoSincronizacao> cbResultado)
		{
			_context.IniciarDialogProgresso(null, "Iniciando...");

			var sincronizador = new Sincronizador(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado, _actionExceptionSincronizador);

			SincronizadorBase.ProgressoSincronizacao += _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;

			var resultadoEnvio = await sincronizador.EnviarPedidoOnline(pedido);

			await Task.Delay(TimeSpan.FromMilliseconds(500));
			// This flow awaits the dialog closing before handing the result to the callback.
			await _context.FecharDialogProgressoAsync();

			SincronizadorBase.ProgressoSincronizacao -= _progressoSincronizacaoHelper.ComunicarProgressoSincronizacao;

			cbResultado(resultadoEnvio);
		}

		public async Task<ResultadoSincronizacao> SincronizarDados()
		{
			// Syncs again with the credentials stored on the logged company.
			return await SincronizarDados(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado);
		}

		public async Task SincronizarMulticontas(Action cbInicio, Action<ResultadoSincronizacao> cbResultado)
		{
			var sincronizador = new Sincronizador(Sessao.sessao.EmpresaLogada.EmailSenhaCodificado, _actionExceptionSincronizador);

			// With no server connection neither callback runs, so the caller receives no result.
			if (!await PossuiConexaoComOServidor.Executar())
				return;

			// No progress dialog or progress handler is used here; cbInicio only marks the start.
			cbInicio();

			var resultado = await sincronizador.SincronizarMultiContas();

			await Task.Delay(TimeSpan.FromMilliseconds(500));

			cbResultado(resultado);
		}

		/// <summary>
		/// Static, so activation runs one at a time across all controller instances.
		/// </summary>
		private static readonly SemaphoreSlim lockerDuploClique = new SemaphoreSlim(1);

		[Obsolete("NotificarIniciarSincronizacaoAsync")]
		public async Task AtivarColaboradorMulticonta(ColaboradorMulticonta colaboradorMulticonta, Action cbReiniciarAplicativo, Action<ResultadoSincronizacao> cbMensagemErro)
		{
			// A second tap waits until the first activation, including its sync, has finished.
			await lockerDuploClique.WaitAsync();
			try
			{
				// Kept so that a failed forced sync can switch back to this account.
				var colaboradorLogadoAntesDaSincronizacao = ColaboradorMulticonta.BuscarColaboradorEmUso();
				// Marks every account as not in use, starts a session for the chosen account and
				// reopens the database for it.
				FazerLogoutIniciandoNovaSessaoRestaurandoInstanciaDoBd(colaboradorMulticonta);

				if (colaboradorMulticonta.ForcarSincronizar)
				{
					ResultadoAtivarEmpresaMulticonta(await ForcarSincronizacao(colaboradorMulticonta), cbReiniciarAplicativo, cbMensagemErro, colaboradorLogadoAntesDaSincronizacao);
				}
				else
				{
					// Accounts not flagged for a forced sync restart straight away with the local
					// data they already have.
					cbReiniciarAplicativo();
				}
			}
			finally
			{
				// Released in finally, so an exception does not block later activations.
				lockerDuploClique.Release();
			}
		}

		private void FazerLogoutIniciandoNovaSessaoRestaurandoInstanciaDoBd(ColaboradorMulticonta colaboradorMulticonta)
		{
			FazerLogoutDeTodosOsColaboradoresMulticonta();

			// When the account is null, as when no account was in use before, only the logout and
			// the database reopen run.
			if (colaboradorMulticonta != null)
			{
				Sessao.sessao.IniciarSessaoPrimeiroLogin(colaboradorMulticonta);
			}

			MobileBD.ReiniciarInstancia();
		}

		private async Task<ResultadoSincronizacao> ForcarSincronizacao(ColaboradorMulticonta colaboradorMulticonta)
		{
			var resultado = await SincronizarDados(colaboradorMulticonta.EmailSenhaCodificado);
			// Success clears the force flag and turns sync on; failure keeps the flag so the next
			// activation tries again; the flags are saved in both cases.
			if (resultado.Status == StatusSincronizacao.Sucesso)
			{
				colaboradorMulticonta.ForcarSincronizar = false;
				colaboradorMulticonta.SincronizacaoAtiva = true;
			}
			else
			{
				colaboradorMulticonta.ForcarSincronizar = true;
			}

			colaboradorMulticonta.Salvar();

			return resultado;
		}

		private void ResultadoAtivarEmpresaMulticonta(ResultadoSincronizacao resultado, Action cbReiniciarAplicativo, Action<ResultadoSincronizacao> cbMensagemErro, ColaboradorMulticonta colaboradorLogadoAntesDaSincronizacao)
		{
			if (resultado.Status == StatusSincronizacao.Sucesso)
			{
				// The database migration runs before the restart, and only on success.
				MobileBD.MigrarMobileBD();
				cbReiniciarAplicativo();
			}
			else
			{
				// On failure, switches back to the account that was in use before activation, then
				// reports the error.
				FazerLogoutIniciandoNovaSessaoRestaurandoInstanciaDoBd(colaboradorLogadoAntesDaSincronizacao);
				cbMensagemErro(resultado);
			}
		}

		/// <summary>
		/// Clears metrics user data, marks every account as not in use and resets the session, in
		/// that order, before the restart callback.
		/// </summary>
		public void FazerLogout(Action cbReiniciarAplicativo)
		{
			Metricas?.ResetarUserProperties(); // Limpa as informações UserProperty logo ao dar logout (antes de deslogar o usuário do app)
			FazerLogoutDeTodosOsColaboradoresMulticonta();
			Sessao.sessao.ReiniciarSessao();
			cbReiniciarAplicativo();
		}

		/// <summary>
		/// Clears the in-use flag on every stored account and saves each one; no account is
		/// deleted.
		/// </summary>
		private void FazerLogoutDeTodosOsColaboradoresMulticonta()
		{
			foreach (var item in ColaboradorMulticonta.BuscarTodos())
			{
				item.EmUso = false;
				item.Salvar();
			}
		}
	}
}
