/*
 * String codes stored in the product tipo column: simple, aggregator and grade item.
 */
using Core.Produtos.Grades;

namespace Core.Produtos
{
    public class TipoProdutoEnum
    {
        public const string Simples = "S";
        public const string Agregador = "A";
        public const string Grade = "G";
    }
}
