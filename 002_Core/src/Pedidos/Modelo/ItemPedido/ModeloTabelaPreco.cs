/*
 * Holds a price table and works out its kind. The table with Id 0 is always TabelaPadrao, whatever
 * its Tipo; for any other Id, the code A, D or P selects Acrescimo, Desconto or Livre.
 */
namespace Core.Pedidos.Modelo.ItemPedido;

public record ModeloTabelaPreco(
    int Id,
    string? Tipo,
    decimal? Acrescimo,
    decimal? Desconto,
    decimal? ValorTabelaPrecoLivre,
    string? Nome = "Tabela Padrão")
{
    private const int IDTabelaPrecoPadrao = 0;
    /// <summary>
    /// Derived on each read; with-copies reflect their own Id and Tipo.
    /// </summary>
    public TipoPrecoTabela TipoPrecoTabela => ObterTipoPrecoTabela();

    private TipoPrecoTabela ObterTipoPrecoTabela()
    {
        if (Id == IDTabelaPrecoPadrao)
            return TipoPrecoTabela.TabelaPadrao;

        // A null or unrecognised Tipo falls back to TabelaPadrao rather than failing.
        return Tipo switch
        {
            "A" => TipoPrecoTabela.Acrescimo,
            "D" => TipoPrecoTabela.Desconto,
            "P" => TipoPrecoTabela.Livre,
            _ => TipoPrecoTabela.TabelaPadrao
        };
    }
}
