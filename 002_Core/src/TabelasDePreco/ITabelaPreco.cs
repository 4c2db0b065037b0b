/*
 * Price table contract: name, type code, optional surcharge and discount, ownership ids, deleted
 * flag and a per-product price lookup.
 */
using Core.Produtos;

namespace Core.TabelasDePreco
{
    public interface ITabelaPreco
    {
        int ID { get; set; }

        string Nome { get; set; }

        string Tipo { get; set; }

        decimal? Acrescimo { get; set; }

        decimal? Desconto { get; set; }

        bool Excluido { get; set; }

        int RepresentadaID { get; set; }

        int EmpresaID { get; set; }

        decimal BuscarPrecoProduto(IProduto produto);
    }
}
