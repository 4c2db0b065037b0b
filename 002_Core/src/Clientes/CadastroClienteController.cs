/*
 * Reports which customer-registration fields are required for one company and runs the customer
 * checks. The constructor reads that company's required-field settings through
 * ConfiguracoesGateway and builds one ValidacaoCadastroCliente from them. Every boolean property
 * then reads a flag from that validator, and both methods pass their work to it. The settings are
 * read only once, during construction, so a settings change made later is seen only by a new
 * instance.
 */
using Core.Configuracoes;
using Core.Infraestrutura.Validacao;

namespace Core.Clientes
{
    [System.Obsolete("Utilizar EdicaoClienteService")]
    public class CadastroClienteController
    {
        private readonly ValidacaoCadastroCliente _validacaoCadastroCliente;

        /// <summary>
        /// Each new instance makes a new ConfiguracoesGateway and runs a fresh settings lookup for
        /// empresaId. Nothing is cached between instances.
        /// </summary>
        public CadastroClienteController(int empresaId)
        {
            var configuracoesGateway = new ConfiguracoesGateway();
            var camposObrigatoriosCadastro = configuracoesGateway.BuscarCamposObrigatoriosCadastroCliente(empresaId);
            _validacaoCadastroCliente = new ValidacaoCadastroCliente(camposObrigatoriosCadastro);
        }

        /// <summary>
        /// This property and the ones that follow do no work of their own. Each returns the
        /// matching flag from the validator that the constructor built, so they all describe the
        /// same company.
        /// </summary>
        public bool CpfCnpjDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarCpfCnpj;

        public bool NomeFantasiaDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarNomeFantasia;

        public bool InscricaoEstadualDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarInscricaoEstadual;

        public bool InformacoesAdicionaisDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarInformacaoAdicional;

        public bool CepDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarCep;

        public bool EnderecoDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarEndereco;

        public bool NumeroDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarNumero;

        public bool ComplementoDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarComplemento;

        public bool BairroDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarBairro;

        public bool CidadeDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarCidade;

        public bool EstadoDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarEstado;

        public bool SegmentoClienteDeveSerObrigatorio => _validacaoCadastroCliente.DeveValidarSegmentoCliente;

        public bool DeveValidarCnpjJaCadastrado => _validacaoCadastroCliente.DeveValidarCnpjJaCadastrado;

        public bool DeveValidarEmail => _validacaoCadastroCliente.DeveValidarEmail;

        public bool DeveValidarTelefone => _validacaoCadastroCliente.DeveValidarTelefone;

        /// <summary>
        /// Individuals are checked as TipoPessoa.F and companies as J. The customer's
        /// ID goes along to the validation.
        /// </summary>
        public ErroValidacao ValidarCpfCnpjCadastrado(Cliente cliente)
        {
            return _validacaoCadastroCliente.ValidarCnpjCpf(cliente.ID, cliente.CNPJ, cliente.IsPessoaFisica ? TipoPessoa.F : TipoPessoa.J);
        }

        public ErroValidacao ValidarCadastroCliente(Cliente cliente)
        {
            // Delegates the whole check to the validator built from this company's required
            // fields, so what counts as an error depends on the empresaId passed to the
            // constructor.
            return _validacaoCadastroCliente.ValidarCadastroCliente(cliente);
        }
    }
}
