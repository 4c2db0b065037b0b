/*
 * Loads the client data tab's model for the logged-in company and a given client id. It publishes
 * the result as two LiveData streams of LiveDataHolder wrappers: the tab's UiState and the ordered
 * section list built by the mappers. CarregarDadosAsync posts Carregando, then either Sucesso
 * after the sections are posted, or a generic Erro if the service call, the client check or the
 * mapping throws. ModeloAbaDados is public so the fragment can read client data when handling
 * taps.
 */
using Android.Graphics;
using AndroidX.Lifecycle;
using App.Droid.Clientes.AbaDados.Mappers;
using App.Droid.Clientes.AbaDados.Models;
using App.Droid.Utils.UI;
using Core.Administrativo.RecursosBeta;
using Core.Clientes.AbaDados;
using Core.Clientes.Enderecos;
using Core.Clientes;
using Core.Clientes.Titulos;
using Core.Infraestrutura.Utils;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using LiveDataHolderListaSecoes = App.Droid.Utils.UI.LiveDataHolder<System.Collections.Generic.List<App.Droid.Clientes.AbaDados.Models.BaseSecaoDadosCliente>>;
using LiveDataHolderUiState = App.Droid.Utils.UI.LiveDataHolder<App.Droid.Utils.UI.UiState>;

namespace App.Droid.Clientes.AbaDados
{
    public class AbaDadosViewModelAndroid : ViewModel
    {
        /// <summary>
        /// Read from the session once at construction, so this instance keeps the company that was
        /// logged in when it was created.
        /// </summary>
        private readonly int _empresaId;
        private readonly int _clienteId;

        /// <summary>
        /// Both streams start with a holder wrapping null so they have a value before any load.
        /// Updates below use PostValue, so they are accepted from the thread that resumes after the
        /// await.
        /// </summary>
        private MutableLiveData _estadoAba { get; } = new(new LiveDataHolderUiState(null));
        private MutableLiveData _secoes { get; } = new(new LiveDataHolderListaSecoes(null));

        public ModeloAbaDados ModeloAbaDados { get; private set; }

        public LiveData EstadoAba => _estadoAba;

        public LiveData Secoes => _secoes;

        public AbaDadosViewModelAndroid(int clienteId)
        {
            _empresaId = Sessao.sessao.EmpresaLogada.ID;
            _clienteId = clienteId;
        }

        /// <summary>
        /// Example: if the service throws, or returns a model without Cliente, observers see
        /// Carregando then Erro and Secoes keeps its previous value. ModeloAbaDados is assigned
        /// before that check, so in the second case it still holds the client-less model. On
        /// success the sections are posted before Sucesso.
        /// </summary>
        public async Task CarregarDadosAsync(bool temConexaoInternet)
        {
            _estadoAba.PostValue(new LiveDataHolderUiState(UiState.Carregando.Criar()));

            try
            {
                ModeloAbaDados = await AbaDadosServiceFactory.Make(_empresaId, _clienteId)
                    .CarregarModeloAbaDadosAsync();

                LancarExcecaoSeClienteNaoExistir();
                FormatarSecoes(temConexaoInternet);
            }
            catch
            {
                _estadoAba.PostValue(new LiveDataHolderUiState(UiState.Erro.CriarErroGenerico()));
                return;
            }

            _estadoAba.PostValue(new LiveDataHolderUiState(UiState.Sucesso.Criar()));
        }

        /// <summary>
        /// Turns a missing client into an exception so the catch in CarregarDadosAsync reports the
        /// generic error.
        /// </summary>
        private void LancarExcecaoSeClienteNaoExistir()
        {
            if (ModeloAbaDados.Cliente == null)
            {
                throw new System.Exception();
            }
        }

        /// <summary>
        /// Concatenates situation, client information and contact sections in that order, which is
        /// the order rows appear in the list. If all three mappers return nothing, no list is
        /// posted and the adapter keeps what it had.
        /// </summary>
        private void FormatarSecoes(bool possuiConexaoInternet)
        {
            var secoes = new List<BaseSecaoDadosCliente>();

            secoes.AddRange(ObterSecaoSituacao(possuiConexaoInternet));
            secoes.AddRange(ObterSecaoInformacoesCliente());
            secoes.AddRange(ObterSecaoContatoPrincipal());

            if (secoes.Any())
            {
                _secoes.PostValue(new LiveDataHolderListaSecoes(secoes));
            }
        }

        /// <summary>
        /// The limits button needs both its beta access and the model's own flag. The e-commerce
        /// button needs the connectivity sampled by the fragment plus the model's flag. The invoice
        /// button depends only on its beta access.
        /// </summary>
        private List<BaseSecaoDadosCliente> ObterSecaoSituacao(bool temConexaoInternet)
        {
            var exibirBotaoLimitesDeCredito = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileExibirLimiteCreditoAndroid();
            var exibirBotaoNotaFiscal = AcessoRecursoBetaServices.TemAcessoAoRecursoMobileExibirNotasFiscaisAndroid();

            return SituacaoMapper.ClienteMapToSecaoSituacao(ModeloAbaDados.Cliente.Bloqueado, ModeloAbaDados.MotivoBloqueioCliente, ModeloAbaDados.StatusTitulos,
                  exibirBotaoLimitesDeCredito && ModeloAbaDados.ExibirBotaoLimitesDeCredito,
                  temConexaoInternet && ModeloAbaDados.ExibirBotaoEcommerce,
                  exibirBotaoNotaFiscal);
        }

        private List<BaseSecaoDadosCliente> ObterSecaoInformacoesCliente() =>
            InformacoesClienteMapper.ClienteMapToSecaoInformacoesCliente(
                ModeloAbaDados.Cliente, ModeloAbaDados.TagsPorExtenso, ModeloAbaDados.Rede);

        private List<BaseSecaoDadosCliente> ObterSecaoContatoPrincipal() =>
            ContatoPrincipalMapper.ClienteMapToSecaoContatoPrincipal(
                ModeloAbaDados.EmailsFormatados, ModeloAbaDados.TelefonesFormatados, ModeloAbaDados.EnderecoPrincipal, ModeloAbaDados.EnderecosAdicionais);
    }
}
