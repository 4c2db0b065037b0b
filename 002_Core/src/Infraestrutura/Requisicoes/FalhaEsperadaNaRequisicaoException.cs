/*
 * Request failure for a case the code expects, tagged with a fixed message and keeping the HTTP
 * response.
 */
using System;
using System.Net.Http;

namespace Core.Infraestrutura.Requisicoes
{
    public class FalhaEsperadaNaRequisicaoException : FalhaNaRequisicaoException
    {
        public FalhaEsperadaNaRequisicaoException(Exception innerException, HttpResponseMessage resposta) : base("Falha esperada na requisição", innerException, resposta)
        { }
    }
}
