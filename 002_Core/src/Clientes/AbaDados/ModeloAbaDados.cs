/*
 * Immutable record holding every value the client data tab shows, filled by
 * AbaDadosService.CarregarModeloAbaDadosAsync.
 */
using System.Collections.Generic;
using Core.Clientes.AbaDados.Models;
using Core.Clientes.Titulos;

namespace Core.Clientes.AbaDados;

/// <summary>
/// The service passes its List&lt;string&gt; results into the IReadOnlyList parameters, which
/// expose no methods for changing them.
/// </summary>
public record ModeloAbaDados(
    ClienteAbaDadosModel Cliente,
    string? MotivoBloqueioCliente,
    StatusTitulosAbertosDoCliente StatusTitulos,
    bool ExibirBotaoLimitesDeCredito,
    bool ExibirBotaoEcommerce,
    IReadOnlyList<string> EmailsSemAcessoB2B,
    string? Rede,
    string TagsPorExtenso,
    string? EmailsFormatados,
    string? PrimeiroEmail,
    string? TelefonesFormatados,
    string? PrimeiroTelefone,
    string? EnderecoPrincipal,
    string EnderecoMapa,
    IReadOnlyList<string> EnderecosAdicionais);
