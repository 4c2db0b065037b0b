/*
 * Profitability settings for one RepresentadaId: the thresholds of three bands, the type, and
 * whether poor items are blocked.
 */
#nullable enable

using Core.Pedidos.Rentabilidade;

namespace Core.Pedidos.Modelo;

public record ModeloConfiguracaoRentabilidade(
    int Id,
    decimal FaixaOtimo,
    decimal FaixaBom,
    decimal FaixaRegular,
    TipoRentabilidadeEnum Tipo,
    bool BloquearItensRuins,
    int RepresentadaId
);
