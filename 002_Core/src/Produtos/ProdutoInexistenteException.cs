/*
 * Exception thrown when a product lookup by ID finds no row; its message includes that ID.
 */
using System;

namespace Core.Produtos
{
    public class ProdutoInexistenteException : Exception
    {
        public ProdutoInexistenteException(int produtoID) : base($"Não existe Produto com ID '{produtoID}'.")
        {
        }
    }
}
