/*
 * Builds the record shown on a client's data tab, pulling the client row, contacts, addresses,
 * network, tags, block reason and plan-dependent flags through injected gateways. The client,
 * account plan, emails and phones are loaded lazily into cache fields on first read, and later
 * reads reuse them instead of calling the gateway again. CarregarModeloAbaDadosAsync awaits the
 * two B2B checks first, then builds every other value inside the delegate given to AppTask.Run.
 * The instance is bound to one client id and keeps its cache for its whole life.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Core.Clientes.AbaDados.Interfaces;
using Core.Clientes.AbaDados.Models;
using Core.Clientes.Enderecos;
using Core.Clientes.MotivoBloqueio;
using Core.Clientes.Redes;
using Core.Clientes.Titulos;
using Core.Contatos;
using Core.Emails;
using Core.Empresas;
using Core.Infraestrutura.Threading.Tasks;
using Core.Infraestrutura.Utils;
using Core.Telefones;

namespace Core.Clientes.AbaDados;

public class AbaDadosService(
    int clienteId,
    IClienteGateway clienteGateway,
    TagDeClienteService tagDeClienteService,
    IRedeDeClientesGateway redeDeClientesGateway,
    IEmailGateway emailGateway,
    ITelefoneGateway telefoneGateway,
    IEnderecoAdicionalGateway enderecoAdicionalGateway,
    ITitulosGateway titulosGateway,
    IContaGateway contaGateway,
    IMotivoBloqueioClienteGateway motivoBloqueioClienteGateway)
    : IAbaDadosService
{
    #region Campos

    private readonly int _clienteId = clienteId;
    private readonly IClienteGateway _clienteGateway = clienteGateway;
    private readonly TagDeClienteService _tagDeClienteService = tagDeClienteService;
    private readonly IRedeDeClientesGateway _redeDeClientesGateway = redeDeClientesGateway;
    private readonly IEmailGateway _emailGateway = emailGateway;
    private readonly ITelefoneGateway _telefoneGateway = telefoneGateway;
    private readonly IEnderecoAdicionalGateway _enderecoAdicionalGateway = enderecoAdicionalGateway;
    private readonly ITitulosGateway _titulosGateway = titulosGateway;
    private readonly IContaGateway _contaGateway = contaGateway;
    private readonly IMotivoBloqueioClienteGateway _motivoBloqueioClienteGateway = motivoBloqueioClienteGateway;

    private ClienteAbaDadosModel? _cacheCliente;

    private string? _cachePlanoConta;

    private List<string>? _cacheEmails;

    private List<string>? _cacheTelefones;

    /// <summary>
    /// Once loaded, the client is reused by the block reason, network and both address builders,
    /// and it is never reloaded.
    /// </summary>
    private ClienteAbaDadosModel _cliente => _cacheCliente ??= ObterCliente();

    /// <summary>
    /// Shared by ObterStatusTitulos and ObterExibirBotaoLimitesDeCredito, so both checks use one
    /// read of the plan field.
    /// </summary>
    private string _planoConta => _cachePlanoConta ??= ObterPlanoConta();

    /// <summary>
    /// ObterEmailsFormatados and ObterPrimeiroEmail read the same cached list; the phones cache
    /// below works the same way.
    /// </summary>
    private List<string> _emails => _cacheEmails ??= ObterEmails();

    private List<string> _telefones => _cacheTelefones ??= ObterTelefones();

    #endregion Campos

    #region Obter ...

    private ClienteAbaDadosModel ObterCliente()
    {
        return _clienteGateway.ObterClienteParaAbaDados(_clienteId);
    }

    #region MotivoBloqueio

    /// <summary>
    /// No block reason id gives an empty string, but an id that matches no reason gives null
    /// through the ?. chain.
    /// </summary>
    private string? ObterMotivoBloqueioCliente()
    {
        if (!_cliente.MotivoBloqueioId.HasValue)
        {
            return string.Empty;
        }

        return _motivoBloqueioClienteGateway
            .ObterMotivoBloqueioPorId(_cliente.MotivoBloqueioId.Value)?
            .Motivo;
    }

    #endregion MotivoBloqueio

    #region Plano da Conta

    private string ObterPlanoConta()
    {
        return _contaGateway.ObterCampoPlano();
    }

    #endregion Plano da Conta

    #region Status dos Títulos

    /// <summary>
    /// The titles gateway is queried only when the plan value is found in
    /// Administrativo.Recursos.Titulos; otherwise NaoPossuiTitulos is returned without looking at
    /// the client's titles.
    /// </summary>
    private StatusTitulosAbertosDoCliente ObterStatusTitulos()
    {
        if (!Administrativo.Recursos.Titulos.Contains(_planoConta))
        {
            return StatusTitulosAbertosDoCliente.NaoPossuiTitulos;
        }

        return _titulosGateway.ConsultarStatusDosTitulosAbertosDoCliente(_clienteId);
    }

    #endregion Status dos Títulos

    #region Botões

    /// <summary>
    /// Depends only on the account plan, so every client under the same plan gets the same answer.
    /// </summary>
    private bool ObterExibirBotaoLimitesDeCredito()
    {
        return Administrativo.Recursos.LimitesDeCredito.Contains(_planoConta);
    }

    /// <summary>
    /// True only when the B2B check reports Sucesso and lists at least one email without access; a
    /// non-success status hides the button.
    /// </summary>
    private async Task<bool> ObterExibirBotaoEcommerceAsync()
    {
        var emailsSemAcessoB2B = await Clientes.B2B.VerificarAcessoB2B.Executar(_clienteId);

        return
            emailsSemAcessoB2B.Status == Clientes.B2B.StatusAcessoB2B.Sucesso
     && emailsSemAcessoB2B.EmailsSemAcesso.Any();
    }

    /// <summary>
    /// Runs its own B2B check and returns its list whatever the check's Status was.
    /// </summary>
    private async Task<List<string>> ObterEmailsSemAcessoB2BAsync()
    {
        var result = await Clientes.B2B.VerificarAcessoB2B.Executar(_clienteId);

        return result.EmailsSemAcesso;
    }

    #endregion Botões

    #region Rede

    /// <summary>
    /// A client with no network id gets an empty string; otherwise the network's Nome is returned.
    /// </summary>
    private string? ObterRede()
    {
        if (!_cliente.RedeID.HasValue)
        {
            return string.Empty;
        }

        return _redeDeClientesGateway
            .ObterRedePorId(_cliente.RedeID.Value)
            .Nome;
    }

    #endregion Rede

    #region Tag

    private string ObterTagsPorExtenso()
    {
        return _tagDeClienteService.ObterTodasAsTagsDoClientePorExtenso(_clienteId);
    }

    #endregion Tag

    #region Email

    private List<string> ObterEmails()
    {
        return _emailGateway.ObterEmailsPorClienteId(_clienteId);
    }

    private string? ObterEmailsFormatados()
    {
        // Entries A and B become "A\nB"; an empty list gives an empty string, and
        // ObterPrimeiroEmail gives null.
        return string.Join("\n", _emails);
    }

    private string? ObterPrimeiroEmail()
    {
        return _emails
            .FirstOrDefault();
    }

    #endregion Email

    #region Telefone

    private List<string> ObterTelefones()
    {
        return _telefoneGateway.ObterTelefonesPorClienteId(_clienteId);
    }

    private string? ObterTelefonesFormatados()
    {
        return string.Join("\n", _telefones);
    }

    private string? ObterPrimeiroTelefone()
    {
        return _telefones
            .FirstOrDefault();
    }

    #endregion Telefone

    #region Endereço

    /// <summary>
    /// The map form takes no Complemento and passes CEP last, while ObterEnderecoPrincipal passes
    /// Complemento and CEP before Cidade; keep each argument order matched to its Formatacao
    /// method.
    /// </summary>
    private string ObterEnderecoMapa()
    {
        return Formatacao.EnderecoParaMapa(
            _cliente.Rua,
            _cliente.Numero,
            _cliente.Bairro,
            _cliente.Cidade,
            _cliente.Estado,
            _cliente.CEP);
    }

    private string? ObterEnderecoPrincipal()
    {
        return Formatacao.Endereco(
            _cliente.Rua,
            _cliente.Numero,
            _cliente.Bairro,
            _cliente.Complemento,
            _cliente.CEP,
            _cliente.Cidade,
            _cliente.Estado);
    }

    /// <summary>
    /// Not cached: each call queries the gateway again and formats every additional address in the
    /// same order as the main address.
    /// </summary>
    private List<string> ObterEnderecosAdicionais()
    {
        return _enderecoAdicionalGateway
            .ObterEnderecosAdicionaisPorClienteId(_clienteId)
            .Select(
                (EnderecoAdicional endereco) =>
                    Formatacao.Endereco(
                        endereco.Endereco,
                        endereco.Numero,
                        endereco.Bairro,
                        endereco.Complemento,
                        endereco.Cep,
                        endereco.Cidade,
                        endereco.Estado))
            .ToList();
    }

    #endregion Endereço

    #endregion Obter ...

    #region Modelo

    /// <summary>
    /// The B2B awaits finish before AppTask.Run starts; the record arguments are evaluated left to
    /// right, so Cliente loads the client first and later lookups reuse it.
    /// </summary>
    public async Task<ModeloAbaDados> CarregarModeloAbaDadosAsync()
    {
        var exibirBotaoEcommerce = await ObterExibirBotaoEcommerceAsync();

        var emailsSemAcessoB2B = await ObterEmailsSemAcessoB2BAsync();

        return await AppTask.Run(() => new ModeloAbaDados(
            Cliente: _cliente,

            MotivoBloqueioCliente: ObterMotivoBloqueioCliente(),
            StatusTitulos: ObterStatusTitulos(),

            ExibirBotaoLimitesDeCredito: ObterExibirBotaoLimitesDeCredito(),
            ExibirBotaoEcommerce: exibirBotaoEcommerce,
            EmailsSemAcessoB2B: emailsSemAcessoB2B,

            Rede: ObterRede(),

            TagsPorExtenso: ObterTagsPorExtenso(),

            EmailsFormatados: ObterEmailsFormatados(),
            PrimeiroEmail: ObterPrimeiroEmail(),

            TelefonesFormatados: ObterTelefonesFormatados(),
            PrimeiroTelefone: ObterPrimeiroTelefone(),

            EnderecoPrincipal: ObterEnderecoPrincipal(),
            EnderecoMapa: ObterEnderecoMapa(),
            EnderecosAdicionais: ObterEnderecosAdicionais()
        ));
    }

    #endregion Modelo
}
