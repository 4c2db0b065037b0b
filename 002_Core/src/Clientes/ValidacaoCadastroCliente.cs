/*
 * Validates a customer record against a list of fields the caller marks as required.
 * ValidarCadastroCliente runs the document check first, then required fields, e-mails and CEP, and
 * returns the first error it meets. Each DeveValidar property is a Contains lookup on the list
 * given to the constructor, so the rules follow that list and nothing else. Document validation
 * uses the digits-only form for format checks and may also query existing customers for a
 * duplicate.
 */
namespace Core.Clientes
{
    using System.Collections.Generic;
    using Infraestrutura.Utils;
    using Infraestrutura.Validacao;

    public class ValidacaoCadastroCliente
    {
        /// <summary>
        /// One shared static instance is returned for every missing-field error, so callers get the
        /// same object each time.
        /// </summary>
        private static readonly ErroValidacao ErroValidacaoCamposObrigatorios = new ErroValidacao("Preencha os campos obrigatórios");
        private readonly List<CamposObrigatoriosCadastroCliente> _listaCamposObrigatoriosCadastroClientes;

        public ValidacaoCadastroCliente(List<CamposObrigatoriosCadastroCliente> listaCamposObrigatorios)
        {
            _listaCamposObrigatoriosCadastroClientes = listaCamposObrigatorios;
        }

        /// <summary>
        /// Returns null when the document is acceptable. Format checks run only when CpfCnpj is
        /// required: blank digits give the required-fields error, TipoPessoa F uses the CPF
        /// validator, and every other type uses CNPJ. The duplicate check runs separately, after
        /// the format checks.
        /// </summary>
        public ErroValidacao ValidarCnpjCpf(int clienteId, string documento, TipoPessoa tipoPessoa)
        {
            var cnpjCpfSemFormatacao = Formatar.SomenteNumeros(documento);

            if (DeveValidarCpfCnpj)
            {
                if (string.IsNullOrWhiteSpace(cnpjCpfSemFormatacao))
                {
                    return ErroValidacaoCamposObrigatorios;
                }
                
                var erroValidacaoDocumento = tipoPessoa == TipoPessoa.F
                    ? new ValidacaoCPF().Validar(cnpjCpfSemFormatacao)
                    : new ValidacaoCNPJ().Validar(cnpjCpfSemFormatacao);

                if (!string.IsNullOrEmpty(erroValidacaoDocumento?.Erro))
                {
                    return erroValidacaoDocumento;
                }
            }

            // Skipped for blank documents. It receives the document as given, not the digits-only
            // form.
            if (DeveValidarCnpjJaCadastrado && !string.IsNullOrWhiteSpace(cnpjCpfSemFormatacao) &&
                Cliente.ExisteCpfCnpj(clienteId, documento))
            {
                return new ErroValidacao("Já existe um cliente com este " + (tipoPessoa == TipoPessoa.F ? "CPF" : "CNPJ") + " cadastrado");
            }

            return null;
        }

        /// <summary>
        /// Checks stop at the first failure. Success returns an ErroValidacao with an empty message
        /// rather than null, unlike ValidarCnpjCpf, so callers test the Erro text.
        /// </summary>
        public ErroValidacao ValidarCadastroCliente(Cliente cliente)
        {
            // IsPessoaFisica maps to F, anything else to J, which selects the CPF or CNPJ
            // validator.
            var erroValidacaoCnpjCpf = ValidarCnpjCpf(cliente.ID, cliente.CNPJ, cliente.IsPessoaFisica ? TipoPessoa.F : TipoPessoa.J);
            
            if (!string.IsNullOrWhiteSpace(erroValidacaoCnpjCpf?.Erro))
            {
                return erroValidacaoCnpjCpf;
            }
            
            if (PossuiCampoObrigatorioNaoPreenchido(cliente))
            {
                return ErroValidacaoCamposObrigatorios;
            }

            var erroValidacaoEmail = ObterErroValidacaoEmail(cliente.Emails);

            if (erroValidacaoEmail != null)
            {
                return erroValidacaoEmail;
            }

            var erroValidacaoCep = ObterErroValidacaoCep(cliente.CEP);

            if (erroValidacaoCep != null)
            {
                return erroValidacaoCep;
            }

            return new ErroValidacao(string.Empty);
        }

        private bool PossuiCampoObrigatorioNaoPreenchido(Cliente cliente)
        {
            // RazaoSocial is required whatever the list says; every other field is required only
            // when its flag is present. The first missing field is enough to return true.
            return
                string.IsNullOrEmpty(cliente.RazaoSocial) || 
                NomeFantasiaDeveSerObrigatorio(cliente) ||
                InscricaoEstadualDeveSerObrigatorio(cliente) ||
                InformacaoAdicionalDeveSerObrigatorio(cliente) ||
                CepDeveSerObrigatorio(cliente) ||
                EnderecoDeveSerObrigatorio(cliente) ||
                NumeroDeveSerObrigatorio(cliente) ||
                ComplementoDeveSerObrigatorio(cliente) ||
                BairroDeveSerObrigatorio(cliente) ||
                CidadeDeveSerObrigatorio(cliente) ||
                SegmentoDeveSerObrigatorio(cliente) ||
                EstadoDeveSerObrigatorio(cliente) ||
                TelefoneDeveSerObrigatorio(cliente) ||
                EmailDeveSerObrigatorio(cliente);
        }

        private bool EstadoDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarEstado && string.IsNullOrEmpty(cliente.Estado);
        }

        private bool SegmentoDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarSegmentoCliente && !cliente.SegmentoId.HasValue;
        }

        private bool CidadeDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarCidade && string.IsNullOrEmpty(cliente.Cidade);
        }

        private bool BairroDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarBairro && string.IsNullOrEmpty(cliente.Bairro);
        }

        private bool ComplementoDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarComplemento && string.IsNullOrEmpty(cliente.Complemento);
        }

        private bool NumeroDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarNumero && string.IsNullOrEmpty(cliente.Numero);
        }

        private bool EnderecoDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarEndereco && string.IsNullOrEmpty(cliente.Endereco);
        }

        private bool CepDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarCep && string.IsNullOrEmpty(cliente.CEP);
        }

        private bool InformacaoAdicionalDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarInformacaoAdicional && string.IsNullOrEmpty(cliente.Observacao);
        }

        private bool InscricaoEstadualDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarInscricaoEstadual && string.IsNullOrEmpty(cliente.InscricaoEstadual);
        }

        private bool NomeFantasiaDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarNomeFantasia && string.IsNullOrEmpty(cliente.NomeFantasia);
        }

        public bool DeveValidarCnpjJaCadastrado =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.CpfCnpjJaCadastrado);

        public bool DeveValidarCpfCnpj =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.CpfCnpj);

        public bool DeveValidarNomeFantasia =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.NomeFantasia);

        public bool DeveValidarInscricaoEstadual =>
            _listaCamposObrigatoriosCadastroClientes.Contains(
                CamposObrigatoriosCadastroCliente.InscricaoEstadual);

        public bool DeveValidarInformacaoAdicional =>
            _listaCamposObrigatoriosCadastroClientes.Contains(
                CamposObrigatoriosCadastroCliente.InformacaoAdicional);

        public bool DeveValidarCep => _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Cep);

        public bool DeveValidarEndereco =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Endereco);

        public bool DeveValidarNumero => _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Numero);

        public bool DeveValidarComplemento =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Complemento);

        public bool DeveValidarBairro =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Bairro);

        public bool DeveValidarCidade => _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Cidade);

        public bool DeveValidarEstado => _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Estado);

        public bool DeveValidarSegmentoCliente =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Segmento);

        public bool DeveValidarTelefone =>
            _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Telefone);

        public bool DeveValidarEmail => _listaCamposObrigatoriosCadastroClientes.Contains(CamposObrigatoriosCadastroCliente.Email);

        /// <summary>
        /// A customer passes this check when at least one phone is listed.
        /// </summary>
        private bool TelefoneDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarTelefone && cliente.Telefones.Count == 0;
        }

        private bool EmailDeveSerObrigatorio(Cliente cliente)
        {
            return DeveValidarEmail && cliente.Emails.Count == 0;
        }

        /// <summary>
        /// Each e-mail must pass both the format validator and a 75-character limit. A non-null
        /// result from either validator counts as a failure, and the message quotes the first
        /// offending address. An empty list returns null.
        /// </summary>
        private ErroValidacao ObterErroValidacaoEmail(List<Contatos.Email> emails)
        {
            var validacoes = new List<Infraestrutura.Validacao.Interfaces.IValidacaoCampo>
            {
                new Contatos.ValidacaoEmail(),
                new ValidacaoTexto
                {
                    TamanhoMaximo = 75
                }
            };

            foreach (var email in emails)
            {
                foreach (var validacao in validacoes)
                {
                    var resultado = validacao.Validar(email.Email_);

                    if (resultado != null)
                        return new ErroValidacao("O e-mail \"" + email.Email_ + "\" é inválido.");
                }
            }

            return null;
            
        }

        /// <summary>
        /// A blank CEP is accepted here; whether it is required is decided by
        /// CepDeveSerObrigatorio, so only a filled CEP reaches the validator.
        /// </summary>
        private ErroValidacao ObterErroValidacaoCep(string cep)
        {
            if (string.IsNullOrWhiteSpace(cep))
                return null;

            var validadorDeCep = new ValidacaoCEP();
            return validadorDeCep.Validar(cep);
        }
    }
}
