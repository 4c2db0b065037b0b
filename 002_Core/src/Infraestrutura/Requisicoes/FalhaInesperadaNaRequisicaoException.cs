/*
 * Request failure for a case the code did not expect, with a fixed message and the HTTP response
 * kept.
 */
using System;
using System.Net.Http;

namespace Core.Infraestrutura.Requisicoes
{
    public class FalhaInesperadaNaRequisicaoException : FalhaNaRequisicaoException
    {
        public FalhaInesperadaNaRequisicaoException(Exception innerException, HttpResponseMessage resposta) : base("Falha inesperada na requisição", innerException, resposta)
        { }
    }
}
