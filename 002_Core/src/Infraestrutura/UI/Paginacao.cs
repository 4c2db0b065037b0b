/*
 * Describes a 1-based page and its size. Factories find the page that holds a zero-based index,
 * and the next page to load after a list already fetched.
 */
using System;
using System.Collections;

namespace Core.Infraestrutura
{
    public sealed class Paginacao
    {
        public Paginacao(int pagina, int tamanho)
        {
            if (pagina < 1)
                throw new ArgumentException("Página menor que mínimo 1");
            if (tamanho < 1)
                throw new ArgumentException("Tamanho menor que 1 elemento por página");

            Pagina = pagina;
            Tamanho = tamanho;
        }

        public int Pagina { get; }
        public int Tamanho { get; }
        /// <summary>
        /// Zero-based index of the page's first item: page 3 with size 20 gives 40.
        /// </summary>
        public int Indice => Tamanho * (Pagina - 1);

        /// <summary>
        /// Page containing a zero-based index: with 20 per page, index 45 gives ceil(46/20) = 3,
        /// and index 0 gives 1.
        /// </summary>
        public static Paginacao MakePaginaDoIndice(
            int numeroDeItensPorPagina,
            int indice) =>
            new Paginacao(
                (int)Math.Ceiling((indice + 1) / (double)numeroDeItensPorPagina),
                numeroDeItensPorPagina);
        public static Paginacao MakePaginaInicial(int numeroDeItensPorPagina) =>
            new Paginacao(1, numeroDeItensPorPagina);

        /// <summary>
        /// A single page of int.MaxValue items, whose Indice is 0.
        /// </summary>
        public static Paginacao MakeInfinito() => MakePaginaInicial(int.MaxValue);

        public static Paginacao MakeProximaPaginaParaCarregamento(
            int numeroDeItensPorPagina,
            IList listaPaginada) => 
            MakeProximaPaginaParaCarregamento(numeroDeItensPorPagina, listaPaginada.Count);

        public static Paginacao MakeProximaPaginaParaCarregamento(
            int numeroDeItensPorPagina,
            int totalDaListaPaginada)
        {
            if (totalDaListaPaginada == 0)
                return null;

            int ultimoIndice = totalDaListaPaginada - 1;
            var pagina = MakePaginaDoIndice(
                numeroDeItensPorPagina,
                ultimoIndice);


            int proximoIndice = totalDaListaPaginada;
            var proximaPagina = MakePaginaDoIndice(
                numeroDeItensPorPagina,
                proximoIndice);
            
            // Equal start indexes mean the last page loaded was partial, so there is nothing more
            // to load. With 20 per page, 40 items give page 3, but 35 items give null.
            if (pagina.Indice == proximaPagina.Indice)
                return null;
            return proximaPagina;
        }
    }
}
