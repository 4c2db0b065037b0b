/*
 * Bridges NotaFiscalViewModelCore to Android LiveData for the invoice screen. Every value is
 * wrapped in a LiveDataHolder and published with PostValue, so async continuations can update it
 * from any thread. The constructor reads the logged company from the session, creates the core and
 * posts the toolbar names. The first load and "see more" both go through BuscarNotasFiscaisAsync,
 * which publishes the core's current Itens and a footer state taken from PossuiProximaPagina. PDF
 * download first checks storage permission and, when it is missing, asks for it and stops.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using App.Droid.Clientes.NotasFiscais.Adapters;
using App.Droid.Utils;
using App.Droid.Utils.UI;
using AndroidX.Lifecycle;
using Core.Clientes.NotasFiscais;
using Core.Infraestrutura.Utils;

namespace App.Droid.Clientes.NotasFiscais
{
	public class NotaFiscalViewModelAndroid : ViewModel
	{
		public LiveData Toolbar => _toolBar;
		public LiveData EstadoTela => _estadoTela;
		public LiveData Secoes => _secoes;
		public LiveData EstadoDownloadPdf => _estadoDownloadPdf;
		/// <summary>
		/// Each holder starts with null so that observers can skip the value before the first real
		/// post.
		/// </summary>
		private MutableLiveData _toolBar { get; } = new (new LiveDataHolder<Dictionary<string, string>>(null));
		private MutableLiveData _estadoTela { get; } = new (new LiveDataHolder<UiState>(null));
		private MutableLiveData _secoes { get; } = new (new LiveDataHolder<List<NotaFiscalModel>>(null));
		private MutableLiveData _estadoDownloadPdf { get; } = new (new LiveDataHolder<UiState>(null));
		public LiveData EstadoDoFooter => _estadoDoFooter;
		/// <summary>
		/// The footer shows no paging row until a fetch reports a next page.
		/// </summary>
		private MutableLiveData _estadoDoFooter { get; } = new (new LiveDataHolder<ENotaFiscalFooterEstadoEnum>(ENotaFiscalFooterEstadoEnum.SemProximaPagina));

		private readonly Dictionary<string, string> _toolbarData = new ();
		private readonly NotaFiscalViewModelCore _viewModelCore;
		private readonly PermissoesAplicativo _permissoesAplicativo;

		public NotaFiscalViewModelAndroid(int clienteId, string nomeFantasia, string razaoSocial, PermissoesAplicativo permissoesAplicativo)
		{
			// Requires a logged company in the session when the view model is built.
			var empresaId = Sessao.sessao.EmpresaLogada.ID;
			_permissoesAplicativo = permissoesAplicativo;
			_viewModelCore = new NotaFiscalViewModelCore(clienteId, empresaId);

			_toolbarData.Add(NotaFiscalFragment.ChaveNomeFantasia, nomeFantasia);
			_toolbarData.Add(NotaFiscalFragment.ChaveRazaoSocial, razaoSocial);
			
			_toolBar.PostValue(new LiveDataHolder<Dictionary<string, string>>(_toolbarData));
		}

		public async Task CarregarDadosAsync(bool possuiConexaoInternet)
		{
			// Loading is posted before any work so the fragment switches to the loading view at
			// once.
			_estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Carregando.Criar()));
			
			try
			{
				if (!possuiConexaoInternet)
					_estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Erro.CriarErroDeConexao()));
				
				await BuscarNotasFiscaisAsync();
				
				// Any items give a plain success; zero items give an empty-list success whose icon
				// and texts the fragment shows in the empty view.
				if (_viewModelCore.Itens.Any())
				{
					_estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Sucesso.Criar()));
					return;
				}
				
				_estadoTela.PostValue(new LiveDataHolder<UiState>(
					UiState.Sucesso.CriarListaVazia(Resource.Drawable.Calculator,
						"Nenhum item para exibir",
						"No momento não há Notas Fiscais disponíveis no Peltaro para este cliente.")));
			}
			catch 
			{
				// Any exception from the fetch becomes the generic error screen and is not
				// rethrown.
				_estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Erro.CriarErroGenerico()));
			}
		}

		private async Task BuscarNotasFiscaisAsync()
		{
			await _viewModelCore.BuscarNotasFiscaisAsync();
			
			// The list is posted before the footer state.
			_secoes.PostValue(new LiveDataHolder<List<NotaFiscalModel>>(_viewModelCore.Itens));
			
			// For example, PossuiProximaPagina true posts VerMaisDisponivel (the "see more"
			// button); false posts SemProximaPagina.
			var estado = _viewModelCore.PossuiProximaPagina
				? ENotaFiscalFooterEstadoEnum.VerMaisDisponivel
				: ENotaFiscalFooterEstadoEnum.SemProximaPagina;
			
			_estadoDoFooter.PostValue(new LiveDataHolder<ENotaFiscalFooterEstadoEnum>(estado));
		}

		public async Task BaixarPdf(string linkPdf, string diretorio, string numeroNotaFiscal)
		{
			// Without permission, nothing is posted, so no dialog opens and the download is not
			// resumed here.
			var temPermissaoDeLeituraEDeEscrita = VerificarSePossuiPermissaoDeLeituraEEscrita();
			if (!temPermissaoDeLeituraEDeEscrita)
				return;
			
			_estadoDownloadPdf.PostValue(new LiveDataHolder<UiState>(UiState.Carregando.Criar()));
			
			var caminhoDoArquivo = await _viewModelCore.BaixarPdfAsync(linkPdf, diretorio, numeroNotaFiscal);
			// A null, empty or whitespace path from the core counts as a failed download.
			var downloadConcluidoComSucesso = !string.IsNullOrWhiteSpace(caminhoDoArquivo);
			if (!downloadConcluidoComSucesso)
			{
				_estadoDownloadPdf.PostValue(new LiveDataHolder<UiState>(UiState.Erro.CriarErroGenerico()));
				return;
			}
			
			_estadoDownloadPdf.PostValue(new LiveDataHolder<UiState>(UiState.SucessoComDados<string>.Criar(caminhoDoArquivo)));
		}
		
		private bool VerificarSePossuiPermissaoDeLeituraEEscrita()
		{
			var temPermissaoDeLeitura = _permissoesAplicativo.PossuiPermissaoDeLeituraEEscrita();
			if (temPermissaoDeLeitura)
				return true;

			// Request code 1 is sent with the permission request; its result is not handled in
			// this method.
			_permissoesAplicativo.SolicitarPermissaoDeLeituraEEscrita(1);
			return false;
		}

		public async Task CarregarMaisNotasFiscais(bool possuiConexaoInternet)
		{
			// No connectivity only changes the footer; nothing is fetched and the list is kept.
			if (!possuiConexaoInternet)
			{
				_estadoDoFooter.PostValue(new LiveDataHolder<ENotaFiscalFooterEstadoEnum>(ENotaFiscalFooterEstadoEnum.SemInternet));
				return;
			}
			
			_estadoDoFooter.PostValue(new LiveDataHolder<ENotaFiscalFooterEstadoEnum>(ENotaFiscalFooterEstadoEnum.Carregando));

			try
			{
				await BuscarNotasFiscaisAsync();
			}
			catch (Exception ex)
			{
				_estadoDoFooter.PostValue(new LiveDataHolder<ENotaFiscalFooterEstadoEnum>(ENotaFiscalFooterEstadoEnum.Erro));
				DevLogGateway.LogarErro(ex);
			}
		}
	}
}
