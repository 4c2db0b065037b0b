/*
 * Address record whose EnderecoFormatado is built on first read and then cached.
 */
#nullable enable

using System.Collections.Generic;
using System.Linq;

namespace Core.Pedidos.Modelo;

public sealed record ModeloEndereco(
    int? Id,
    string Numero,
    string Endereco,
    string Complemento,
    string Estado,
    string Cep,
    string Cidade,
    string Bairro
)
{
    private string? _enderecoFormatado;
    public string EnderecoFormatado => _enderecoFormatado ?? (_enderecoFormatado = FormatarEndereco());

    private string FormatarEndereco()
    {
        var parts = new List<string?>()
        {
            Endereco,
            Complemento,
            Numero,
            Cep,
            Bairro,
            Cidade,
            Estado
        };

        // Only null or empty parts are dropped, while whitespace-only parts are kept; for example
        // Endereco "Rua A" and Numero "10", with the rest empty, give "Rua A, 10".
        return string.Join(", ", parts.Where(item => !string.IsNullOrEmpty(item)));
    }
}
