/*
 * Builds the rows for the client situation block, in a fixed order: blocked status, open or
 * overdue titles, credit limits, invoices, then e-commerce access. Each row is added only when its
 * flag or status calls for it and carries the icon, colors and action index used by
 * CardSituacaoHolder. A "Situação" header is put first only when some row exists. For example, a
 * client blocked with reason "X" and with overdue titles gives three rows: header, "Bloqueado"
 * with description "Motivo: X", and "Possui títulos vencidos".
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Clientes.AbaDados.Models;
using Core.Clientes.Titulos;

namespace App.Droid.Clientes.AbaDados.Mappers;

public static class SituacaoMapper
{
    public static List<BaseSecaoDadosCliente> ClienteMapToSecaoSituacao(
        bool clienteBloqueado,
        string motivoBloqueio,
        StatusTitulosAbertosDoCliente statusTitulos,
        bool deveExibirBotaoLimitesDeCredito,
        bool deveExibirBotaoEcommerce,
        bool deveExibirNotasFicais)
    {
        var secoes = new List<BaseSecaoDadosCliente>();

        if (clienteBloqueado)
        {
            // The blocked row gets an action index, but SecaoSituacao.Clicavel treats
            // ClienteBloqueado as not clickable, so no click arrow is shown for it.
            secoes.Add(new SecaoSituacao()
            {
                Texto = "Bloqueado",
                Icone = Resource.Drawable.ic_report,
                CorIconeBackground = Resource.Color.colorAtencao,
                CorTexto = Resource.Color.colorBranco,
                Descricao = !string.IsNullOrEmpty(motivoBloqueio) ? "Motivo: " + motivoBloqueio : string.Empty,
                IndiceAcao = IndiceAcaoAbaDados.ClienteBloqueado
            });
        }

        // Only these two statuses add a row; any other StatusTitulosAbertosDoCliente value adds
        // nothing.
        switch (statusTitulos)
        {
            case StatusTitulosAbertosDoCliente.PossuiTitulosAbertos:
                secoes.Add(new SecaoSituacao()
                {
                    Texto = "Possui títulos abertos",
                    Icone = Resource.Drawable.ic_garantias,
                    CorIconeBackground = Resource.Color.colorAtencao,
                    CorTexto = Resource.Color.colorAzulSteelBlue,
                    IndiceAcao = IndiceAcaoAbaDados.ListagemTitulos
                });
                break;
            // Overdue titles use a red icon background with white text, while open titles use the
            // warning background with blue text; both rows lead to the title list.
            case StatusTitulosAbertosDoCliente.PossuiTitulosVencidos:
                secoes.Add(new SecaoSituacao()
                {
                    Texto = "Possui títulos vencidos",
                    Icone = Resource.Drawable.ic_garantias,
                    CorIconeBackground = Resource.Color.colorVermelhoFundoVencido,
                    CorTexto = Resource.Color.colorBranco,
                    IndiceAcao = IndiceAcaoAbaDados.ListagemTitulos
                });
                break;
        }

        if (deveExibirBotaoLimitesDeCredito)
        {
            secoes.Add(new SecaoSituacao()
            {
                Texto = "Limites de crédito",
                Icone = Resource.Drawable.ic_limite_credito,
                CorIconeBackground = Resource.Color.colorAtencao,
                CorTexto = Resource.Color.colorAzulSteelBlue,
                IndiceAcao = IndiceAcaoAbaDados.ConsultaLimitesCredito
            });
        }

        if (deveExibirNotasFicais)
        {
            secoes.Add(new SecaoSituacao()
            {
                Texto = "Notas Fiscais",
                Icone = Resource.Drawable.ic_receipt,
                CorIconeBackground = Resource.Color.colorAtencao,
                CorTexto = Resource.Color.colorAzulSteelBlue,
                IndiceAcao = IndiceAcaoAbaDados.ConsultaNotasFiscais
            });
        }

        if (deveExibirBotaoEcommerce)
        {
            secoes.Add(new SecaoSituacao()
            {
                Texto = "Criar acesso ao e-commerce",
                Icone = Resource.Drawable.ic_cart,
                CorIconeBackground = Resource.Color.colorAtencao,
                CorTexto = Resource.Color.colorAzulSteelBlue,
                IndiceAcao = IndiceAcaoAbaDados.CriarAcessoEcommerce
            });
        }

        // The header is inserted last at index 0, so a client with no situation rows gets an empty
        // list.
        if (secoes.Any())
        {
            secoes.Insert(0, new BaseSecaoDadosCliente
            {
                Texto = "Situação"
            });
        }

        return secoes;
    }
}
