/*
 * Holds the state of the client edit screen. It loads ModeloEdicaoCliente through the service from
 * EdicaoClienteServiceFactory and publishes three LiveData streams: the toolbar title, the form
 * item list and the CNPJ lookup result, each posted as a LiveDataHolder.
 * EdicaoClienteExibicaoMapper rebuilds the list from the model both after loading and after the
 * person type changes. ModeloEdicaoCliente is null until CarregarDadosAsync has loaded it, so the
 * methods that dereference it require that load first. Save, delete and permission calls go
 * straight to the service.
 */
using Android.Runtime;
using AndroidX.Lifecycle;
using App.Droid.Utils.UI;
using Core.Clientes.NovaEdicaoCliente;
using Core.Clientes.NovaEdicaoCliente.Interfaces;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using App.Droid.Clientes.NovaEdicaoCliente.Mappers.Exibicao;
using App.Droid.Clientes.NovaEdicaoCliente.Models.ItensSecao;
using Core.Clientes;
using Core.Clientes.ConsultaNaReceita;
using Core.Infraestrutura.Validacao;

namespace App.Droid.Clientes.NovaEdicaoCliente
{
    public class EdicaoClienteViewModel : ViewModel
    {
        /// <summary>
        /// Initial values are an empty title and a null UiState, which observers receive before
        /// anything is loaded.
        /// </summary>
        private readonly MutableLiveData _estadoToolbar = new(new LiveDataHolder<string>(string.Empty));
        private readonly MutableLiveData _estadoTela = new(new LiveDataHolder<UiState>(null));
        private readonly MutableLiveData _estadoConsultaCNPJ = new(new LiveDataHolder<UiState>(null));
        private readonly IEdicaoClienteService _edicaoClienteService;
        public int ClienteId { get; }
        public ModeloEdicaoCliente ModeloEdicaoCliente { get; private set; }

        public EdicaoClienteViewModel(int clienteId)
        {
            _edicaoClienteService = EdicaoClienteServiceFactory.Make();
            ClienteId = clienteId;
        }
        
        public LiveData EstadoToolbar => _estadoToolbar;
        /// <summary>
        /// The title is NomeFantasia, falling back to RazaoSocial when it is null or empty, and a
        /// ClienteId of 0 or below always shows "Novo cliente". Example: ClienteId 7 with
        /// NomeFantasia "" and RazaoSocial "ABC" gives "ABC".
        /// </summary>
        private void AtualizarToolbar()
        {
            var titulo = string.IsNullOrEmpty(ModeloEdicaoCliente.FormState.NomeFantasia)
                ? ModeloEdicaoCliente.FormState.RazaoSocial
                : ModeloEdicaoCliente.FormState.NomeFantasia;
            var tituloToolbar = ClienteId > 0 ? titulo : "Novo cliente";
            _estadoToolbar.PostValue(new LiveDataHolder<string>(tituloToolbar));
        }

        public LiveData EstadoTela => _estadoTela;
        public async Task CarregarDadosAsync()
        {
            // The load runs through AppTask.Run, and PostValue is used because it may be called
            // off the main thread and delivers on it. Any exception from loading, the title or the
            // mapping becomes a generic error state and is not rethrown.
            await AppTask.Run(() =>
            {
                _estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Carregando.Criar()));
                try
                {
                    ModeloEdicaoCliente = _edicaoClienteService.CarregarModeloEdicaoCliente(ClienteId);
                    AtualizarToolbar();
                    var itens = EdicaoClienteExibicaoMapper.ToBaseItemEdicaoCliente(ModeloEdicaoCliente);
                    _estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.SucessoComDados<List<BaseItemEdicaoCliente>>.Criar(itens)));
                }
                catch
                {
                    _estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.Erro.CriarErroGenerico()));
                }
            });
        }

        public int SalvarRegistro(EdicaoClienteFormState formState)
        {
            return _edicaoClienteService.SalvarCliente(formState);
        }
        
        public void ExcluirRegistro()
        {
            _edicaoClienteService.ExcluirCliente(ClienteId);
        }
        
        public bool PermitirExcluirCliente()
        {
            return _edicaoClienteService.PermitirExcluirCliente();
        }
        
        public ErroValidacao ValidarCpfCnpj(string numeroDocumento, TipoPessoa tipoPessoa)
        {
            // The cleaned document and the type are written into the loaded model's FormState
            // before validating, so those values remain in the model afterwards.
            var formState = ModeloEdicaoCliente.FormState;
            formState.Documento = Formatar.SomenteNumeros(numeroDocumento);
            formState.TipoPessoa = tipoPessoa;
            return _edicaoClienteService.ValidarCpfCnpj(formState);
        }

        public void AtualizarListagemConformeTipoPessoa(TipoPessoa tipoPessoa)
        {
            // FormState is updated first, then the model is replaced by the result of
            // AtualizarEhPessoaJuridica. The list is then remapped and posted as a success for the
            // fragment's list observer to apply.
            ModeloEdicaoCliente.FormState.TipoPessoa = tipoPessoa;
            ModeloEdicaoCliente = ModeloEdicaoCliente.AtualizarEhPessoaJuridica(tipoPessoa);
            var itens = EdicaoClienteExibicaoMapper.ToBaseItemEdicaoCliente(ModeloEdicaoCliente);
            _estadoTela.PostValue(new LiveDataHolder<UiState>(UiState.SucessoComDados<List<BaseItemEdicaoCliente>>.Criar(itens)));
        }
        
        public LiveData EstadoConsultaCNPJ => _estadoConsultaCNPJ;
        public async Task ConsultarCnpjNaReceita(bool possuiConexaoInternet, string cnpjDigitado)
        {
            // Observers see Carregando first, then either a connection error when offline or the
            // lookup outcome. A result with null or blank Erro is a success; otherwise the whole
            // result travels as ErroComDados so its message can be shown. Exceptions from the
            // service become a generic error.
            _estadoConsultaCNPJ.PostValue(new LiveDataHolder<UiState>(UiState.Carregando.Criar()));
            try
            {
                if (!possuiConexaoInternet)
                {
                    _estadoConsultaCNPJ.PostValue(new LiveDataHolder<UiState>(UiState.Erro.CriarErroDeConexao()));
                    return;
                }

                var resultado = await _edicaoClienteService.ConsultarCnpjNaReceita(cnpjDigitado);
                var estadoResultado = string.IsNullOrWhiteSpace(resultado.Erro)
                    ? UiState.SucessoComDados<RetornoConsultarClientePorCnpjNaReceita>.Criar(resultado)
                    : UiState.ErroComDados<RetornoConsultarClientePorCnpjNaReceita>.Criar(resultado);
                _estadoConsultaCNPJ.PostValue(new LiveDataHolder<UiState>(estadoResultado));
            }
            catch
            {
                _estadoConsultaCNPJ.PostValue(new LiveDataHolder<UiState>(UiState.Erro.CriarErroGenerico()));
            }
        }
        
        public List<BaseItemEdicaoCliente> BuscarCampos()
        {
            // Reads the latest list from the screen state; a value still pending from PostValue is
            // not yet visible through Value. Any non-success state, or no value at all, returns a
            // new empty list.
            return (_estadoTela.Value?.JavaCast<LiveDataHolder<UiState>>().Value as
                UiState.SucessoComDados<List<BaseItemEdicaoCliente>>)?.Dados ?? new List<BaseItemEdicaoCliente>();
        }
    }
}
