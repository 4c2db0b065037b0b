/*
 * Base exception for failed HTTP requests. It carries the HttpResponseMessage in Resposta next to
 * the inner exception.
 */
using System;
using System.Net.Http;

namespace Core.Infraestrutura.Requisicoes
{
    public class FalhaNaRequisicaoException : Exception
    {
        public FalhaNaRequisicaoException(string mensagem, Exception innerException, HttpResponseMessage resposta) : base(mensagem, innerException)
        {
            Resposta = resposta;
        }

        public HttpResponseMessage Resposta { get; }
    }
}
