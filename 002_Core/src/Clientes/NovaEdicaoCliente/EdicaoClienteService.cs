/*
 * Backs the customer edit screen. It builds the form state for a new or existing customer together
 * with flags saying which fields the company requires, supplies selector lists for fiscal
 * exceptions, segments and networks, and runs save, delete, delete permission, CPF/CNPJ validation
 * and the Receita CNPJ lookup. Loading reads the main record from the customer gateway and then
 * fills phones and emails from their own gateways. Required-field settings and the delete
 * permission read the static session (logged company, collaborator, integration configuration), so
 * a session must exist before these methods are called.
 */
using Core.Clientes.ConsultaNaReceita;
using Core.Clientes.NovaEdicaoCliente.Interfaces;
using Core.Clientes.NovaEdicaoCliente.Models;
using Core.Clientes.Redes;
using Core.Clientes.Segmentos;
using Core.Colaboradores;
using Core.Configuracoes;
using Core.Emails;
using Core.Impostos.ExcecoesFiscais;
using Core.Infraestrutura.Utils;
using Core.Infraestrutura.Validacao;
using Core.Telefones;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.Clientes.NovaEdicaoCliente
{
    public class EdicaoClienteService : IEdicaoClienteService
    {
        private readonly IConfiguracoesGateway _configuracoesGateway;
        private readonly IClienteGateway _clienteGateway;
        private readonly ITelefoneGateway _telefoneGateway;
        private readonly IEmailGateway _emailGateway;
        private readonly IColaboradorGateway _colaboradorGateway;
        private readonly IExcecaoFiscalGateway _excecaoFiscalGateway;
        private readonly ISegmentoClienteGateway _segmentoGateway;
        private readonly RedeDeClientesGatewaySQLite _redeGateway;

        public EdicaoClienteService(
            IConfiguracoesGateway configuracoesGateway,
            IClienteGateway clienteGateway,
            ITelefoneGateway telefoneGateway,
            IEmailGateway emailGateway,
            IColaboradorGateway colaboradorGateway,
            IExcecaoFiscalGateway excecaoFiscalGateway,
            ISegmentoClienteGateway segmentoGateway,
            RedeDeClientesGatewaySQLite redeGateway)
        {
            _configuracoesGateway = configuracoesGateway;
            _clienteGateway = clienteGateway;
            _telefoneGateway = telefoneGateway;
            _emailGateway = emailGateway;
            _colaboradorGateway = colaboradorGateway;
            _excecaoFiscalGateway = excecaoFiscalGateway;
            _segmentoGateway = segmentoGateway;
            _redeGateway = redeGateway;
        }

        /// <summary>
        /// Builds the whole screen model. The validator's flags are passed by position into the
        /// record, and every one of them is a bool. A swapped argument would still compile but
        /// would attach a rule to the wrong field, so this order must match ModeloEdicaoCliente's
        /// parameter order.
        /// </summary>
        public ModeloEdicaoCliente CarregarModeloEdicaoCliente(int clienteId)
        {
            var validacao = new ValidacaoCadastroCliente(_configuracoesGateway.BuscarCamposObrigatoriosCadastroCliente(Sessao.sessao.EmpresaLogada.ID));

            // Id 0 means a new customer, so nothing is read from storage and a blank state is
            // used. Any other id is loaded with its phones and emails.
            var edicaoClienteFormState = clienteId == 0
                ? CriarFormStateParaNovoCliente()
                : ObterEdicaoClienteFormState(clienteId);

            var ehPessoaJuridica = edicaoClienteFormState.TipoPessoa == TipoPessoa.J;

            var temAcessoAoRecursoBetaConfiguracaoSt = Administrativo.RecursosBeta.AcessoRecursoBetaServices.TemAcessoAoRecursoConfiguracaoSt();

            return new ModeloEdicaoCliente(
                edicaoClienteFormState
                , ehPessoaJuridica
                , temAcessoAoRecursoBetaConfiguracaoSt
                , validacao.DeveValidarCpfCnpj
                , validacao.DeveValidarNomeFantasia
                , validacao.DeveValidarInscricaoEstadual
                , validacao.DeveValidarSegmentoCliente
                , validacao.DeveValidarCep
                , validacao.DeveValidarEndereco
                , validacao.DeveValidarNumero
                , validacao.DeveValidarComplemento
                , validacao.DeveValidarBairro
                , validacao.DeveValidarCidade
                , validacao.DeveValidarEstado
                , validacao.DeveValidarInformacaoAdicional
                , validacao.DeveValidarCnpjJaCadastrado
                , validacao.DeveValidarEmail
                , validacao.DeveValidarTelefone);
        }

        /// <summary>
        /// A new form starts as pessoa jurídica with empty, non-null phone and email lists, so
        /// callers can add items straight away.
        /// </summary>
        private EdicaoClienteFormState CriarFormStateParaNovoCliente()
        {
            return new EdicaoClienteFormState
            {
                TipoPessoa = TipoPessoa.J,
                Telefones = new List<string>(),
                Emails = new List<string>()
            };
        }

        /// <summary>
        /// Loading takes two steps. The customer gateway returns the main row, and then the phone
        /// and email lists are set from their gateways using the same id. Whatever the first query
        /// left in those lists is replaced.
        /// </summary>
        public EdicaoClienteFormState ObterEdicaoClienteFormState(int clienteId)
        {
            var clienteFormState = _clienteGateway.ObterEdicaoClienteFormState(clienteId);

            clienteFormState.Telefones = _telefoneGateway.ObterTelefonesPorClienteId(clienteId);
            clienteFormState.Emails = _emailGateway.ObterEmailsPorClienteId(clienteId);

            return clienteFormState;
        }

        public List<ItemSeletorDTO> ObterExcecoesFiscais()
        {
            return _excecaoFiscalGateway.ObterExcecoesFiscaisParaSeletor();
        }

        public List<ItemSeletorDTO> ObterSegmentos()
        {
            return _segmentoGateway.ObterSegmentosParaSeletor();
        }

        public List<ItemSeletorDTO> ObterRedes()
        {
            return _redeGateway.ObterRedesParaSeletor();
        }

        #region Ações

        public int SalvarCliente(EdicaoClienteFormState formState)
        {
            var clienteIdSalvo = _clienteGateway.SalvarCliente(formState);

            return clienteIdSalvo;
        }

        public void ExcluirCliente(int clienteId)
        {
            _clienteGateway.ExcluirCliente(clienteId);
        }

        /// <summary>
        /// Only an administrator may delete. When an integration configuration is present, its
        /// AlterarClientes must also be true. For example, an administrator with AlterarClientes
        /// false gets false, and an administrator with no integration configuration gets true.
        /// </summary>
        public bool PermitirExcluirCliente()
        {
            var colaborador = _colaboradorGateway.BuscarPorId(Sessao.sessao.ColaboradorId);

            var permissao = colaborador.Administrador;

            if (Sessao.sessao.ConfiguracaoIntegracao != null)
            {
                permissao &= Sessao.sessao.ConfiguracaoIntegracao.AlterarClientes;
            }

            return permissao;
        }

        public ErroValidacao ValidarCpfCnpj(EdicaoClienteFormState formState)
        {
            // The validator is rebuilt from the logged company's settings on every call, the same
            // way CarregarModeloEdicaoCliente builds it.
            var validacao = new ValidacaoCadastroCliente(_configuracoesGateway.BuscarCamposObrigatoriosCadastroCliente(Sessao.sessao.EmpresaLogada.ID));

            // The form's Id is passed along with the document and the person type.
            return validacao.ValidarCnpjCpf(formState.Id, formState.Documento, formState.TipoPessoa);
        }

        public async Task<RetornoConsultarClientePorCnpjNaReceita> ConsultarCnpjNaReceita(string cnpj)
        {
            // The CNPJ goes through Formatar.SomenteNumeros before the Receita lookup is run.
            return await ConsultarClientePorCnpjNaReceita.Executar(Formatar.SomenteNumeros(cnpj));
        }

        #endregion
    }
}
