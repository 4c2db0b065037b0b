/*
 * Client record whose Nome is worked out on first read and cached, using NomeFantasia unless it is
 * null or whitespace and RazaoSocial otherwise. PossuiSuframa is true when the Suframa text is not
 * blank.
 */
#nullable enable

namespace Core.Pedidos.Modelo;

public record ModeloCliente(
    int Id,
    string RazaoSocial,
    string NomeFantasia,
    string Estado,
    string Tipo,
    int? Segmento,
    string Suframa,
    ModeloEndereco Endereco
)
{
    private string? _nome;

    public string Nome => _nome ?? (_nome = PreencherNome());

    private string PreencherNome()
    {
        if (string.IsNullOrWhiteSpace(NomeFantasia))
            return RazaoSocial;
        
        return NomeFantasia;
    }
    
    private bool? _possuiSuframa;

    public bool PossuiSuframa
    {
        get => _possuiSuframa ?? VerificarSePossuiSuframa();
    }

    private bool VerificarSePossuiSuframa()
    {
        return !string.IsNullOrWhiteSpace(Suframa);
    }
}
