/*
 * Plain in-memory ITabelaPreco holding only table data, with no database mapping or JSON
 * attributes. It cannot price products: BuscarPrecoProduto always throws NotSupportedException.
 */
using Core.Produtos;
using System;

namespace Core.TabelasDePreco
{
    public class TabelaPrecoStruct : ITabelaPreco
    {
        public int ID { get; set; }
        public string Nome { get; set; }
        public string Tipo { get; set; }
        public decimal? Acrescimo { get; set; }
        public decimal? Desconto { get; set; }
        public bool Excluido { get; set; }
        public int RepresentadaID { get; set; }
        public int EmpresaID { get; set; }

        public decimal BuscarPrecoProduto(IProduto produto)
        {
            throw new NotSupportedException();
        }
    }
}
