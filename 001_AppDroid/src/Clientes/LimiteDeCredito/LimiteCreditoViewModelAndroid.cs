/*
 * View model that loads a client's credit limits and exposes screen state, list items and toolbar
 * names as LiveData, each wrapped in a LiveDataHolder. CarregarDadosAsync posts Carregando and the
 * toolbar names first. It then either fetches and maps the data and posts Sucesso, or posts a
 * connection or generic error. Values are sent with PostValue, so observers receive them on the
 * main thread after the call.
 */
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using System.Threading.Tasks;
using static App.Droid.Utils.UI.UiState;
using Core.Clientes.LimiteDeCredito.Interfaces;
using Core.Clientes.LimiteDeCredito;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using App.Droid.Clientes.LimiteDeCredito.Mappers;
using App.Droid.Clientes.LimiteDeCredito.Models;

namespace App.Droid.Clientes.LimiteDeCredito
{
    public class LimiteCreditoViewModelAndroid : ViewModel
    {
        private readonly int _clienteId;
        private readonly ILimiteCreditoService _limiteCreditoService;

        /// <summary>
        /// Starts with a null holder value until the first load posts a state.
        /// </summary>
        private MutableLiveData _estadoTela { get; } = new MutableLiveData(new LiveDataHolder<UiState>(null));
        public LiveData EstadoTela => _estadoTela;

        private MutableLiveData _secoes { get; } = new MutableLiveData(new LiveDataHolder<List<LimiteCreditoItemBase>>(null));
        public LiveData Secoes => _secoes;

        /// <summary>
        /// Filled once in the constructor and reposted as the same instance on every load.
        /// </summary>
        private readonly Dictionary<string, string> _toolbarData = new Dictionary<string, string>();
        
        private MutableLiveData _toolBar { get; } = new MutableLiveData(new LiveDataHolder<Dictionary<string, string>>(null));
        public LiveData Toolbar => _toolBar;

        public LimiteCreditoViewModelAndroid(int clienteId, string nomeFantasia, string razaoSocial)
        {
            _clienteId = clienteId;
            _limiteCreditoService = LimiteCreditoServiceFactory.Make();

            // Add would throw on a repeated key, but the two keys are distinct constants; null
            // names are stored as null values.
            _toolbarData.Add(LimiteCreditoFragment.ChaveNomeFantasia, nomeFantasia);
            _toolbarData.Add(LimiteCreditoFragment.ChaveRazaoSocial, razaoSocial);
        }

        public async Task CarregarDadosAsync(bool possuiConexaoInternet)
        {
            _estadoTela.PostValue(new LiveDataHolder<UiState>(Carregando.Criar()));
            _toolBar.PostValue(new LiveDataHolder<Dictionary<string, string>>(_toolbarData));

            try
            {
                // When offline the service is never called and Secoes keeps its previous list.
                if (possuiConexaoInternet)
                {
                    await FormatarSecoesAsync();
                    _estadoTela.PostValue(new LiveDataHolder<UiState>(Sucesso.Criar()));
                }
                else
                {
                    _estadoTela.PostValue(new LiveDataHolder<UiState>(Erro.CriarErroDeConexao()));
                }
            }
            catch
            {
                _estadoTela.PostValue(new LiveDataHolder<UiState>(Erro.CriarErroGenerico()));
            }
        }

        private async Task FormatarSecoesAsync()
        {
            var limiteCreditoModel = await _limiteCreditoService.ObterModeloLimiteCreditoAsync(_clienteId);
            var limites = LimiteCreditoMapper.Map(limiteCreditoModel);
            _secoes.PostValue(new LiveDataHolder<List<LimiteCreditoItemBase>>(limites));
        }
    }
}
