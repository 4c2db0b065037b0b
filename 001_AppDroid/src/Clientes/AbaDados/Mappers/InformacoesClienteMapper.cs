/*
 * Builds the rows for the client information block. Unlike the other section mappers, the header
 * and the client-name row are always present. The name and description come from
 * FormatacaoDadosCliente. The document, network, tags and notes rows follow in that order, each
 * only when its text is present.
 */
using System.Collections.Generic;
using App.Droid.Clientes.AbaDados.Models;
using Core.Clientes.AbaDados.Models;
using Core.Clientes.Utils;
using Core.Infraestrutura.Utils;

namespace App.Droid.Clientes.AbaDados.Mappers;

public static class InformacoesClienteMapper
{
    public static List<BaseSecaoDadosCliente> ClienteMapToSecaoInformacoesCliente(
        ClienteAbaDadosModel cliente,
        string tags,
        string rede)
    {
        // The displayed name and its description are both derived from the trade name and the
        // legal name.
        var (nomeClienteComputado, descricao) = FormatacaoDadosCliente
            .ObterNomeFantasiaRazaoSocial(cliente.NomeFantasia, cliente.RazaoSocial);

        var secoes = new List<BaseSecaoDadosCliente>
        {
            new()
            {
                Texto = "Informações do cliente"
            },
            new SecaoInformacoesCliente
            {
                Label = "Cliente",
                Texto = nomeClienteComputado,
                Icone = Resource.Drawable.ic_cliente,
                Descricao = descricao
            }
        };

        // CNPJ and notes are skipped when blank, but network and tags are skipped only when null
        // or empty, so a whitespace-only rede or tags string still produces a row.
        if (!string.IsNullOrWhiteSpace(cliente.CNPJ))
        {
            secoes.Add(new SecaoInformacoesCliente
            {
                Label = Formatacao.CriarLabelDoNumeroDoDocumento(cliente.CNPJ),
                Texto = Formatacao.CpfCnpj(cliente.CNPJ),
                Icone = Resource.Drawable.ic_cliente,
            });
        }
        
        if (!string.IsNullOrEmpty(rede))
        {
            secoes.Add(new SecaoInformacoesCliente
            {
                Label = "Rede",
                Texto = rede,
                Icone = Resource.Drawable.ic_rede,
            });
        }

        if (!string.IsNullOrEmpty(tags))
        {
            secoes.Add(new SecaoInformacoesCliente
            {
                Label = "Tags",
                Texto = tags,
                Icone = Resource.Drawable.ic_tags
            });
        }

        if (!string.IsNullOrWhiteSpace(cliente.Observacao))
        {
            secoes.Add(new SecaoInformacoesCliente
            {
                Label = "Informações adicionais",
                Texto = cliente.Observacao,
                Icone = Resource.Drawable.ic_observacao
            });
        }

        return secoes;
    }
}
