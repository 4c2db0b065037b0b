/*
 * Builds the rows for the main-contact block of the client data tab. E-mail, phone and main
 * address each become a row only when their text is not blank, and each carries a click action
 * index. Every additional address becomes its own row with no action. A "Contato principal" header
 * row is put first only when at least one row exists, so a client with no contact data yields an
 * empty list. For example, an e-mail plus two additional addresses gives four rows: header,
 * e-mail, a labelled first address and an unlabelled second one.
 */
using System.Collections.Generic;
using System.Linq;
using App.Droid.Clientes.AbaDados.Models;

namespace App.Droid.Clientes.AbaDados.Mappers;

public static class ContatoPrincipalMapper
{
    public static List<BaseSecaoDadosCliente> ClienteMapToSecaoContatoPrincipal(
        string emails,
        string telefones,
        string enderecoPrincipal,
        IReadOnlyList<string> enderecosAdicionais
    )
    {
        var secoes = new List<BaseSecaoDadosCliente>();

        if (!string.IsNullOrWhiteSpace(emails))
        {
            secoes.Add(new SecaoContatoPrincipal
            {
                Label = "E-mail",
                Texto = emails,
                Icone = Resource.Drawable.ic_mail,
                CorTexto = Resource.Color.colorCinza,
                IndiceAcao = IndiceAcaoAbaDados.EnviarEmail
            });
        }

        if (!string.IsNullOrWhiteSpace(telefones))
        {
            secoes.Add(new SecaoContatoPrincipal
            {
                Label = "Telefone",
                Texto = telefones,
                Icone = Resource.Drawable.ic_phone,
                CorTexto = Resource.Color.colorCinza,
                IndiceAcao = IndiceAcaoAbaDados.DiscarTelefone
            });
        }

        if (!string.IsNullOrWhiteSpace(enderecoPrincipal))
        {
            secoes.Add(new SecaoContatoPrincipal
            {
                Label = "Endereço principal",
                Texto = enderecoPrincipal,
                Icone = Resource.Drawable.ic_place,
                CorTexto = Resource.Color.colorVerdeClaro,
                IndiceAcao = IndiceAcaoAbaDados.Mapa
            });
        }

        // enderecosAdicionais must not be null, since Any() throws on a null source.
        if (enderecosAdicionais.Any())
        {
            var secoesEnderecosAdicionais = enderecosAdicionais
                .Select((endereco, indice) =>
                    new SecaoContatoPrincipal
                    {
                        Label = indice <= 0 ? "Endereços adicionais" : null,
                        Texto = endereco,
                        Icone = Resource.Drawable.ic_place,
                        CorTexto = Resource.Color.colorVerdeClaro
                    })
                .ToList();

            secoes.AddRange(secoesEnderecosAdicionais);
        }

        // The header is inserted at index 0 after the rows are built, which keeps the block absent
        // when there is nothing to show.
        if (secoes.Any())
        {
            secoes.Insert(0, new BaseSecaoDadosCliente
            {
                Texto = "Contato principal"
            });
        }

        return secoes;
    }
}
