/*
 * An exception whose message carries the category ID for which no category exists.
 */
using System;

namespace Core.Categorias
{
    public class CategoriaInexistenteException : Exception
    {
        public CategoriaInexistenteException(int categoriaID) : base($"Não existe Categoria com ID '{categoriaID}'.")
        {
        }
    }
}
