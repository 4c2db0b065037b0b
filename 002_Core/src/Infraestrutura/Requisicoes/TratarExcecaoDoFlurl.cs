/*
 * Turns a request failure into one of two exception types and returns it instead of throwing, so
 * callers write throw Executar(...). Flurl timeouts, and Flurl exceptions with a WebException or
 * SocketException somewhere in their inner chain, become FalhaEsperadaNaRequisicaoException and
 * are never logged; anything else becomes FalhaInesperadaNaRequisicaoException and goes to
 * DevLogGateway unless DeveLogarErro says otherwise.
 */
using Core.Infraestrutura.Utils;
using Flurl.Http;
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;

namespace Core.Infraestrutura.Requisicoes
{
    public static class TratarExcecaoDoFlurl
    {
        public static Exception Executar(
            Exception excecao,
            HttpResponseMessage httpResponseMessage = null,
            Func<Exception, HttpResponseMessage, bool> condicaoParaIgnorarLogDeErro = null)
        {
            if (excecao is FlurlHttpTimeoutException || (excecao is FlurlHttpException && DeveIgnorarInnerException(excecao)))
                return new FalhaEsperadaNaRequisicaoException(excecao, httpResponseMessage);

            if (DeveLogarErro(excecao, httpResponseMessage, condicaoParaIgnorarLogDeErro))
                DevLogGateway.LogarErro(excecao);

            return new FalhaInesperadaNaRequisicaoException(excecao, httpResponseMessage);
        }

        private static bool DeveLogarErro(Exception excecao, HttpResponseMessage httpResponseMessage, Func<Exception, HttpResponseMessage, bool> condicaoParaIgnorarLogDeErro)
        {
            // Order matters: no response means always log, then 401 never logs, then the caller's
            // condition decides.
            if (httpResponseMessage == null)
                return true;

            if (httpResponseMessage.StatusCode == HttpStatusCode.Unauthorized)
                return false;

            if (condicaoParaIgnorarLogDeErro == null)
                return true;

            return !condicaoParaIgnorarLogDeErro(excecao, httpResponseMessage);
        }

        private static bool DeveIgnorarInnerException(Exception exception)
        {
            if (exception.InnerException == null)
                return false;

            var innerExceptionsQueDevemSerIgnoradas = new Type[]
            {
                typeof(WebException),
                typeof(SocketException)
            };

            var tipoDaExcecao = exception.InnerException.GetType();

            // Exact type match: subclasses of these types fall through to the next inner level,
            // and the walk ends at a null inner exception.
            if (innerExceptionsQueDevemSerIgnoradas.Contains(tipoDaExcecao))
                return true;

            return DeveIgnorarInnerException(exception.InnerException);
        }
    }
}
